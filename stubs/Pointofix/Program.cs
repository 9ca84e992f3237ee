// Stand-in for Pointofix, the outside screen-annotation program that FootSteps' Help menu starts
// (Pointofix.exe beside FootSteps.exe); it can't be had here. It opens one window saying so.
using System;
using System.Windows;

namespace Pointofix
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Window window = new Window();
            window.Title = "Pointofix";
            window.Width = 420;
            window.Height = 160;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Content = new System.Windows.Controls.TextBlock
            {
                Text = "This program stands in for Pointofix, the screen-annotation program.",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(20)
            };
            new Application().Run(window);
        }
    }
}
