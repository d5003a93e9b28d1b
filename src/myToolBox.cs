using System;
using Microsoft.Devices;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;

namespace ZalvaNor
{
    /// <summary>
    /// The phone's launchers and services as the pages use them.
    /// </summary>
    public static class myToolBox
    {
        /// <summary>
        /// A short tap, only while the vibrate setting is on.
        /// </summary>
        public static void Vibrate()
        {
            if (AppSettings.getSettings().isVibrate)
            {
                VibrateController.Default.Start(TimeSpan.FromMilliseconds(10));
            }
        }

        /// <summary>
        /// True once the store licence is no longer a trial.
        /// </summary>
        public static bool isPurchased()
        {
            return !new LicenseInformation().IsTrial();
        }

        public static void CallPhone(string name, string number)
        {
            PhoneCallTask task = new PhoneCallTask();
            task.DisplayName = name;
            task.PhoneNumber = number;
            task.Show();
        }

        public static void SendSms(string number)
        {
            SmsComposeTask task = new SmsComposeTask();
            task.To = number;
            task.Show();
        }

        public static void SendEmail(string address)
        {
            EmailComposeTask task = new EmailComposeTask();
            task.To = address;
            task.Show();
        }
    }
}
