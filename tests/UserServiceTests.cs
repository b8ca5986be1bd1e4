/*
 * Tests UserService on a fresh temporary folder for each test. Users added through one instance
 * must be found by a new instance on the same folder, through users.json there. A wrong password,
 * an unknown name and a removed user must all be refused.
 */
using System.IO;
using Wallbox_Verwaltungs_Tool;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    public class UserServiceTests
    {
        /// <summary>
        /// A GUID-named folder gives each test its own users.json.
        /// </summary>
        private static string NewUserFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wvt-users-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void AddedUserLogsInWithItsPasswordAndLevelAcrossRestarts()
        {
            string folder = NewUserFolder();
            new UserService(folder).AddUser("installer", "pa55word", User.UserLevel.Admin);

            var service = new UserService(folder);
            User.UserLevel level = User.UserLevel.User;

            Assert.True(service.UsernameExists("installer"));
            Assert.True(service.ValidateLogin("installer", "pa55word"));
            Assert.True(service.GetUserLevel("installer", ref level));
            Assert.Equal(User.UserLevel.Admin, level);
            // The stored file must not hold the password in plain text.
            Assert.DoesNotContain("pa55word", File.ReadAllText(Path.Combine(folder, "users.json")));
        }

        [Fact]
        public void WrongPasswordUnknownUserAndRemovedUserAreRefused()
        {
            var service = new UserService(NewUserFolder());
            service.AddUser("operator", "right", User.UserLevel.User);
            service.AddUser("second", "other", User.UserLevel.Super);
            User.UserLevel level = User.UserLevel.Admin;

            Assert.False(service.ValidateLogin("operator", "wrong"));
            Assert.False(service.ValidateLogin("nobody", "right"));
            Assert.False(service.GetUserLevel("nobody", ref level));
            // A failed level lookup leaves the caller's value, here Admin, as it was.
            Assert.Equal(User.UserLevel.Admin, level);

            service.RemoveUser("operator");

            // After removal only the other user is listed, and the removed user's correct password
            // no longer logs in.
            Assert.Equal(new List<string> { "second" }, service.GetUsernames());
            Assert.False(service.ValidateLogin("operator", "right"));
        }
    }
}
