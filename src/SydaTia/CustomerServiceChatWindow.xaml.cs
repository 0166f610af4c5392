using System;
using System.Windows;

namespace SydaTia
{
    /// <summary>
    /// Window for the chat with customer service, kept in App.ServiceChatWindow while open.
    /// The chat itself (its service account and messages) is not part of this snapshot: the window is an empty frame.
    /// </summary>
    public partial class CustomerServiceChatWindow : Window
    {
        public CustomerServiceChatWindow()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (App.ServiceChatWindow == this)
            {
                App.ServiceChatWindow = null;
            }
        }
    }
}
