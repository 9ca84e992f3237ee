using System.Drawing;
using System.Windows.Forms;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// The two picture boxes of a customer's feet side by side: the left foot on the left, the
    /// right foot on the right. A view may also host each box on its own.
    /// </summary>
    public class FsPictureBoxHost : Control
    {
        #region Members

        private FsPictureBox m_PictureBoxLeft = new FsPictureBox() { Side = Side.Left };
        private FsPictureBox m_PictureBoxRight = new FsPictureBox() { Side = Side.Right };

        #endregion

        #region Constructors

        public FsPictureBoxHost()
        {
            this.Controls.Add(m_PictureBoxLeft);
            this.Controls.Add(m_PictureBoxRight);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the picture box of the left foot.
        /// </summary>
        public FsPictureBox PictureBoxLeft
        {
            get { return m_PictureBoxLeft; }
        }

        /// <summary>
        /// Gets the picture box of the right foot.
        /// </summary>
        public FsPictureBox PictureBoxRight
        {
            get { return m_PictureBoxRight; }
        }

        #endregion

        #region Overrides

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // A box that a view has taken into its own host is left alone.
            int half = this.ClientSize.Width / 2;
            if (m_PictureBoxLeft.Parent == this)
            {
                m_PictureBoxLeft.Bounds = new Rectangle(0, 0, half, this.ClientSize.Height);
            }
            if (m_PictureBoxRight.Parent == this)
            {
                m_PictureBoxRight.Bounds = new Rectangle(half, 0, this.ClientSize.Width - half, this.ClientSize.Height);
            }
        }

        #endregion
    }
}
