using System.Diagnostics;
using System.Windows;

namespace ZalvaNor
{
    /// <summary>
    /// Messages to the user, and the main page's notice that the contacts index is ready.
    /// </summary>
    public class Message
    {
        static MainPage m_Page;

        public Message(MainPage page)
        {
            m_Page = page;
        }

        public static void Box(string text)
        {
            MessageBox.Show(text);
        }

        /// <summary>
        /// Shown only while a debugger is attached.
        /// </summary>
        public static void Debug(string text)
        {
            if (Debugger.IsAttached)
            {
                Box(text);
            }
        }

        /// <summary>
        /// The index is ready: the main page refreshes its typed text and list on its UI thread, so
        /// the red "not ready" colour goes.
        /// </summary>
        public static void White()
        {
            MainPage page = m_Page;
            if (page != null)
            {
                page.Dispatcher.BeginInvoke(() => page.RefreshList());
            }
        }
    }
}
