/*
 * Drives UserManager through save and reload: every check uses a fresh manager from Reloaded, so
 * only what reached Users.xml counts. An existing users file is set aside first and written back
 * in finally, so the test starts with no file. With no file, the manager is expected to hold a
 * single Administrator with an empty password.
 */
using System.IO;
using GardeMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Works on the instrument's own users file (PathManager.UserPath), starting from none; a file
    /// that was there is put back.
    /// </summary>
    public class UserManagerTests
    {
        private static UserManager Reloaded()
        {
            UserManager manager = new UserManager();
            manager.Load();
            return manager;
        }

        private static User Find(UserManager manager, string name)
        {
            return manager.Users.Find(u => u.Name == name);
        }

        [Fact]
        public void UsersPersistAcrossManagersAndAuthenticate()
        {
            string file = Path.Combine(PathManager.UserPath, "Users.xml");
            // The bytes are kept in memory, and the file is deleted only when it exists.
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            if (kept != null)
                File.Delete(file);
            try
            {
                UserManager manager = Reloaded();
                User admin = Find(manager, "Administrator");
                Assert.Equal(UserType.Administrator, admin.Type);
                Assert.True(admin.IsPasswordEmpty);

                User alice = new User(UserType.TechnicalSupport);
                alice.Name = "alice";
                alice.Password = "secret";
                alice.EmailNotification = "alice@localhost";
                manager.AddUser(alice);
                User bob = new User(UserType.Normal);
                bob.Name = "bob";
                manager.AddUser(bob);

                manager = Reloaded();
                alice = Find(manager, "alice");
                // Three users: the default Administrator plus the two added.
                Assert.Equal(3, manager.Users.Count);
                Assert.True(alice.IsTechnicalSupport);
                Assert.Equal("alice@localhost", alice.EmailNotification);
                Assert.True(manager.Authenticate(alice, "secret"));
                // Passwords are compared case-sensitively, and a null login fails for a user with
                // a password.
                Assert.False(manager.Authenticate(alice, "Secret"));
                Assert.False(manager.Authenticate(alice, null));
                // A user without a password gets in with whatever the login holds.
                Assert.True(manager.Authenticate(Find(manager, "bob"), null));
                Assert.True(manager.Authenticate(Find(manager, "bob"), "x"));
                // A null user never authenticates.
                Assert.False(manager.Authenticate(null, "secret"));
                // Worker mode logs in as the slave user with the code's own password.
                Assert.True(manager.Authenticate(new SlaveUser(), "111111"));
                Assert.False(manager.Authenticate(new SlaveUser(), "secret"));

                // UpdateUser and DeleteUser must persist as well, as the next reload shows.
                alice.Password = "changed";
                manager.UpdateUser(alice);
                manager.DeleteUser(Find(manager, "bob"));

                manager = Reloaded();
                Assert.Null(Find(manager, "bob"));
                Assert.True(manager.Authenticate(Find(manager, "alice"), "changed"));
                Assert.False(manager.Authenticate(Find(manager, "alice"), "secret"));
            }
            finally
            {
                // The test's own file is removed before any kept file is written back.
                File.Delete(file);
                if (kept != null)
                    File.WriteAllBytes(file, kept);
            }
        }
    }
}
