/*
 * Implements a keypad button showing a digit with Latin and Russian letter labels. Every button
 * registers itself in a static list so the letter rows of all buttons can be shown or hidden
 * together. Pressing shifts and recolours the face, vibrates briefly when enabled, and raises
 * Click. With auto-repeat on, a DispatcherTimer repeats the vibration and Click until the pointer
 * leaves, which also restores the face.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Advertising.Mobile.UI;
using System.Windows.Threading;
using Microsoft.Devices;


namespace ZalvaNor
{
    public partial class myButton : UserControl
    {
        //
        // static members
        //
        static LinkedList<myButton> m_AllSelf = new LinkedList<myButton>();
        /// <summary>
        /// This flag is static: every constructor sets it from the vibration setting for all buttons.
        /// </summary>
        public static bool doVibrate { get; set; }

        //

        private DispatcherTimer m_Timer;
        /// <summary>
        /// Repeat period in milliseconds, applied to the timer in the constructor and by
        /// SetInterval.
        /// </summary>
        private int m_Interval = 300;       // millisec
        private bool m_AutoRepeat = false;  // по умолчанию не повторять

        /// <summary>
        /// Applies to every button created so far, not to buttons created later.
        /// </summary>
        public static void ShowRussian(bool doShow = true)
        {
            foreach(myButton bt in m_AllSelf)
            {
                if (bt != null) 
                {
                    bt.VisibilityRussian = (doShow) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        public static void ShowLatin(bool doShow = true)
        {
            foreach (myButton bt in m_AllSelf)
            {
                if (bt != null)
                {
                    bt.VisibilityLatin = (doShow) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public myButton()
    {
			// Required to initialize variables
			InitializeComponent();
			m_AllSelf.AddLast(this);

            doVibrate = AppSettings.getSettings().isVibrate;
            //
            // настройка таймера
            //
                m_Timer = new DispatcherTimer();
                m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_Interval);
                m_Timer.Tick += new EventHandler(Repeat);
            // Theme brushes kept so that Press can swap the text colour; the as casts give null if
            // a resource is not a SolidColorBrush.
            m_Foreground = Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush;
            m_Background = Application.Current.Resources["PhoneBackgroundBrush"] as SolidColorBrush;
    }

        public string TextNumeric 
        {
            get { return Numeric.Text; }
            set { Numeric.Text = value; }
        }
        public string TextLatin
        {
            get { return Latin.Text; }
            set { Latin.Text = value; }
        }
        public string TextRussian
        {
            get { return Russian.Text; }
            set { Russian.Text = value; }
        }
        public Visibility VisibilityRussian
        {
            get { return Russian.Visibility; }
            set { Russian.Visibility = value; }
        }
        public Visibility VisibilityLatin
        {
            get { return Latin.Visibility; }
            set { Latin.Visibility = value; }
        }
        /// <summary>
        /// The getter always returns false and setting false changes nothing; setting true hides
        /// column 1 and centres a larger digit.
        /// </summary>
        public bool NumericOnly
        {
            get { return false; }
            set 
            {
                if (value)
                {
                    LayoutRoot.ColumnDefinitions[1].Width = new GridLength(0);
                    Numeric.HorizontalAlignment = HorizontalAlignment.Center;
                    Numeric.FontSize = 36;
                }
            }
        }

        /// <summary>
        /// Relies on m_Timer existing, which the constructor ensures.
        /// </summary>
        public void SetInterval(int interval){ m_Interval = interval; m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_Interval); }

    private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recreates the timer with the current interval if it was cleared.
            if (m_Timer == null)
            {
                m_Timer = new DispatcherTimer();
                m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_Interval);
                m_Timer.Tick += new EventHandler(Repeat);
            }
        	Press();
			// The timer starts only with auto-repeat on; Click fires once here immediately, and
			// any further Clicks come from Repeat.
			if (m_AutoRepeat) m_Timer.Start();
			Vibrate();
			OnClick();
        }

        public event EventHandler Click;
        protected void OnClick()
        {
			// Raised with this button as sender and null event args.
			if (Click != null)Click(this, null);
        }

        /// <summary>
        /// Stops any repeat and restores the released look.
        /// </summary>
        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
			if (m_Timer != null) m_Timer.Stop();
        	Press(false);
        }

        SolidColorBrush m_Foreground;
        SolidColorBrush m_Background;
        private void Press(bool isDown = true)
        {
            // Down margins 6,6,2,2 against 4,4,4,4 move the face 2 pixels right and down without
            // changing its size, while the text takes the background colour.
            ButtonArea.Margin = new Thickness((isDown) ? 6 : 4, (isDown) ? 6 : 4, (isDown) ? 2 : 4, (isDown) ? 2 : 4);
            Numeric.Foreground = (isDown) ? m_Background : m_Foreground;
            Latin.Foreground = (isDown) ? m_Background : m_Foreground;
            Russian.Foreground = (isDown) ? m_Background : m_Foreground;
        }

        private void Vibrate()
        {
            if (doVibrate)
            {
                // A 10 ms pulse, given only when doVibrate is set.
                VibrateController.Default.Start(TimeSpan.FromMilliseconds(10));
            }
        }

        //
        // реакция на таймер
        //
        private void Repeat(object sender, EventArgs e)
        {
            // Each tick acts like another press, without changing the look.
            Vibrate();
            OnClick();
        }
    }
}
