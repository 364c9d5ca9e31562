using System;

namespace GardeMex
{
    /// <summary>
    /// A user profile as UserManager keeps it. The password is kept as typed: the edit prompt
    /// shows the current one, and leaving worker mode logs the previous user back in with it.
    /// </summary>
    [Serializable]
    public class User
    {
        private UserType type = UserType.Normal;
        private string name;
        private string password;
        private string emailNotification;

        public User()
        {
        }

        public User(UserType type)
        {
            this.type = type;
        }

        public UserType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Where the end-of-run notification goes: an e-mail address, or an SMS gateway address
        /// built by MailSender.FormatSMSAddress. Empty means no notification.
        /// </summary>
        public string EmailNotification
        {
            get { return emailNotification; }
            set { emailNotification = value; }
        }

        /// <summary>
        /// Such a user logs in without the password prompt.
        /// </summary>
        public bool IsPasswordEmpty
        {
            get { return string.IsNullOrEmpty(password); }
        }

        public bool IsTechnicalSupport
        {
            get { return type == UserType.TechnicalSupport; }
        }
    }
}
