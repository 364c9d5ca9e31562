using System.Collections.Generic;
using System.IO;
using ZaltaDex;

namespace GardeMex
{
    /// <summary>
    /// The instrument's users, kept in Users.xml under PathManager.UserPath. Adding, updating and
    /// deleting a user writes the file at once.
    /// </summary>
    public class UserManager
    {
        private List<User> users = new List<User>();
        private bool loginRequired = true;
        private int minimumPasswordLength = 4;

        public List<User> Users
        {
            get { return users; }
        }

        /// <summary>
        /// Whether running a protocol asks for a login first.
        /// </summary>
        public bool LoginRequired
        {
            get { return loginRequired; }
            set { loginRequired = value; }
        }

        /// <summary>
        /// Shortest password the password prompt accepts; a blank password is allowed as well.
        /// </summary>
        public int MinimumPasswordLength
        {
            get { return minimumPasswordLength; }
        }

        private static string UsersFile
        {
            get { return Path.Combine(PathManager.UserPath, "Users.xml"); }
        }

        /// <summary>
        /// Before any user is saved the list holds one administrator without a password, since
        /// users are managed from the tools, which need a login.
        /// </summary>
        public void Load()
        {
            if (File.Exists(UsersFile))
            {
                users = Storage.LoadXml<List<User>>(UsersFile);
            }
            else
            {
                User admin = new User(UserType.Administrator);
                admin.Name = "Administrator";
                users = new List<User>();
                users.Add(admin);
            }
        }

        /// <summary>
        /// A user without a password is accepted with any password; the login screens skip the
        /// prompt for such a user.
        /// </summary>
        public bool Authenticate(User user, string password)
        {
            if (user == null)
            {
                return false;
            }
            return user.IsPasswordEmpty || user.Password == password;
        }

        public void AddUser(User user)
        {
            users.Add(user);
            Save();
        }

        /// <summary>
        /// The user is edited in place; this writes the change.
        /// </summary>
        public void UpdateUser(User user)
        {
            Save();
        }

        public void DeleteUser(User user)
        {
            users.Remove(user);
            Save();
        }

        private void Save()
        {
            Directory.CreateDirectory(PathManager.UserPath);
            Storage.SaveXml(users, UsersFile);
        }
    }
}
