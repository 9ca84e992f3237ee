using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FsApplicationCore
{
    public abstract partial class FeetScanApplication
    {
        #region Private Fields

        private List<IFeetScanApplicationAddIn> m_AllAddIns = new List<IFeetScanApplicationAddIn>();
        private IFeetScanApplicationAddIn m_ActiveAddIn;

        #endregion

        #region Add-In Properties

        /// <summary>
        /// Gets the add-ins of the current mode in tab order.
        /// </summary>
        public IEnumerable<IFeetScanApplicationAddIn> AddIns
        {
            get { return m_AllAddIns.Where(addIn => addIn.IsActive(m_Mode)).ToList(); }
        }

        /// <summary>
        /// Gets the ids of <see cref="AddIns"/>.
        /// </summary>
        public IEnumerable<int> AddInIds
        {
            get { return this.AddIns.Select(addIn => addIn.GetSortIdentifier()).ToList(); }
        }

        /// <summary>
        /// Gets the add-in shown; null before the first switch.
        /// </summary>
        public IFeetScanApplicationAddIn ActiveAddIn
        {
            get { return m_ActiveAddIn; }
        }

        #endregion

        #region Add-In Methods

        /// <summary>
        /// Makes one of every add-in class of the program (FootSteps and the FootSteps.*AddIn*.dll
        /// beside it), in tab order. An optional add-in is shown as the user left it.
        /// </summary>
        public void InitializeAddIns()
        {
            List<Assembly> assemblies = new List<Assembly>();
            assemblies.Add(Assembly.GetEntryAssembly());
            foreach (string fileName in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "FootSteps.*AddIn*.dll"))
            {
                assemblies.Add(Assembly.LoadFrom(fileName));
            }
            m_AllAddIns = assemblies.Distinct()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => type.IsClass && !type.IsAbstract && typeof(IFeetScanApplicationAddIn).IsAssignableFrom(type))
                .Select(type => (IFeetScanApplicationAddIn)Activator.CreateInstance(type, (IFeetScanApplicationAddInHost)this))
                .OrderBy(addIn => addIn.GetSortIdentifier())
                .ToList();
            foreach (IFeetScanApplicationAddIn addIn in m_AllAddIns.Where(addIn => addIn.IsOptional()))
            {
                addIn.IsEnabled = Global.ReadLocalConfigSetting(addIn.GetName(), true);
            }
        }

        /// <summary>
        /// Makes the add-ins again, after a change of mode; none is active until the next switch.
        /// </summary>
        public void ReInitializeAddIns()
        {
            this.DeactivateActiveAddIn();
            m_ActiveAddIn = null;
            this.InitializeAddIns();
        }

        /// <summary>
        /// Gets the add-in with the id; null when there is none.
        /// </summary>
        public IFeetScanApplicationAddIn GetAddIn(int id)
        {
            return m_AllAddIns.FirstOrDefault(addIn => addIn.GetSortIdentifier() == id);
        }

        /// <summary>
        /// Gets the add-in with the name; null when there is none.
        /// </summary>
        public IFeetScanApplicationAddIn GetAddIn(string name)
        {
            return m_AllAddIns.FirstOrDefault(addIn => addIn.GetName() == name);
        }

        /// <summary>
        /// Shows the add-in with the id.
        /// </summary>
        public void SwitchToAddIn(int id)
        {
            this.SwitchToAddIn(this.GetAddIn(id));
        }

        /// <summary>
        /// Shows the add-in: the active one is deactivated, the add-in gets the current customer
        /// and its menu actions and the info videos replace those in the menu. When the customer
        /// lacks what the add-in needs, the user is told and the active add-in stays.
        /// </summary>
        /// <param name="addIn">The add-in; null does nothing.</param>
        public void SwitchToAddIn(IFeetScanApplicationAddIn addIn)
        {
            if (addIn == null || addIn == m_ActiveAddIn)
            {
                return;
            }
            string message;
            if (!addIn.ValidateRequiredData(m_Customer, out message))
            {
                m_UserInterface.ShowMessageBox(message, MsgBoxButtons.OK, MsgBoxIcon.Information);
                return;
            }
            this.DeactivateActiveAddIn();
            m_UserInterface.RemoveMenuItems();
            m_ActiveAddIn = addIn;
            addIn.SetCustomer(m_Customer);
            m_UserInterface.ActivateAddInUserInterface(addIn);
            m_UserInterface.AddMenuItems(addIn.GetMenuActions());
            m_UserInterface.AddMenuItems(VideoMenuActionHelper.GetVideoMenuActions(m_UserInterface));
        }

        /// <summary>
        /// Shows the next enabled add-in after the active one, from the first again after the
        /// last.
        /// </summary>
        public void SwitchToNextAddIn()
        {
            List<IFeetScanApplicationAddIn> addIns = this.AddIns.ToList();
            int index = addIns.IndexOf(m_ActiveAddIn);
            this.SwitchToAddIn(addIns.Skip(index + 1).Concat(addIns.Take(index + 1))
                .FirstOrDefault(addIn => addIn.IsEnabled && addIn != m_ActiveAddIn));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows a changed display setting, or data changed by a data job, in the active add-in's
        /// view.
        /// </summary>
        private void UpdateActiveAddIn()
        {
            if (m_ActiveAddIn != null)
            {
                m_ActiveAddIn.UpdateUI();
            }
        }

        private void DeactivateActiveAddIn()
        {
            if (m_ActiveAddIn != null)
            {
                m_UserInterface.DeactivateAddInUserInterface(m_ActiveAddIn);
                m_ActiveAddIn.Deactivate();
            }
        }

        /// <summary>
        /// Goes back to the first add-in when the user has not touched the program for
        /// <see cref="Global.SwitchToHomeAddinTime"/> seconds (0: never).
        /// </summary>
        private void StartSwitchToHomeAddInTimer()
        {
            DateTime lastInput = DateTime.UtcNow;
            System.Windows.Input.InputManager.Current.PreNotifyInput += (sender, e) => lastInput = DateTime.UtcNow;
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (sender, e) =>
            {
                if (Global.SwitchToHomeAddinTime > 0 && (DateTime.UtcNow - lastInput).TotalSeconds >= Global.SwitchToHomeAddinTime)
                {
                    lastInput = DateTime.UtcNow;
                    this.SwitchToAddIn(this.AddIns.FirstOrDefault());
                }
            };
            timer.Start();
        }

        #endregion
    }
}
