/*
 * Drives Form1 through its private handlers via reflection, as if its buttons and menus were
 * clicked. FormWithUsers injects a UserService holding one User-level and one Admin-level account
 * and shows the login panel. The tests then log in, open and leave the Info views, switch language
 * and open the data folder. Views are found by control name in flowLayoutPanelMain, and menu state
 * is read from the Available flags of menuStripMainMenu.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

using static Wallbox_Verwaltungs_Tool.Tests.FormAccess;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// The login screen, the language switch, the Info documents and Settings > Open data folder,
    /// run through Form1's own handlers. Each form gets a user list of its own in a new folder.
    /// </summary>
    public class UsersAndLanguagesTests
    {
        /// <summary>
        /// Event handlers take a sender and EventArgs, so the sender is passed as given, null by
        /// default, together with EventArgs.Empty.
        /// </summary>
        private static void Call(Form1 form, string method, object sender = null)
        {
            typeof(Form1).GetMethod(method, Private).Invoke(form, new[] { sender, EventArgs.Empty });
        }

        /// <summary>
        /// The view builders take no parameters, hence the null argument list.
        /// </summary>
        private static void Show(Form1 form, string view)
        {
            typeof(Form1).GetMethod(view, Private).Invoke(form, null);
        }

        private static Form1 FormWithUsers()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wvt-login-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var users = new UserService(folder);
            users.AddUser("operator", "op-pass", User.UserLevel.User);
            users.AddUser("installer", "admin-pass", User.UserLevel.Admin);
            var form = new Form1();
            // The service is injected before UpdateUserUI runs, so the login panel built next
            // lists these two users.
            typeof(Form1).GetField("_userService", Private).SetValue(form, users);
            Show(form, "UpdateUserUI");
            return form;
        }

        private static Control Main(Form1 form, string name)
        {
            return Field<FlowLayoutPanel>(form, "flowLayoutPanelMain").Controls[name];
        }

        /// <summary>
        /// Picks the user on the login screen, types the password and presses Log in.
        /// </summary>
        private static void LogIn(Form1 form, string user, string password)
        {
            Control panel = Main(form, "PanelUpdateUserUI");
            ((ComboBox)panel.Controls["userNameComboBox"]).SelectedItem = user;
            panel.Controls["passWordTextBox"].Text = password;
            // The Log in button is found by its Tag, not its Name, and passed as the sender.
            Call(form, "PanelUserButtonLogIn_Click", panel.Controls.OfType<Button>().First(button => (string)button.Tag == "logInButton"));
        }

        private static ToolStripMenuItem Menu(Form1 form, string menu, string item = null)
        {
            var top = (ToolStripMenuItem)Field<MenuStrip>(form, "menuStripMainMenu").Items[menu];
            return item == null ? top : (ToolStripMenuItem)top.DropDownItems[item];
        }

        private static void Back(Form1 form)
        {
            // The Back button sits in flowLayoutPanelControl2, not in the main panel.
            Call(form, "PanelBackButton_Click", Field<FlowLayoutPanel>(form, "flowLayoutPanelControl2").Controls["Back"]);
        }

        [Fact]
        public void UserGetsTheRestrictedConfigurationMenuAdminAllOfItAndTheLoginScreenHidesIt()
        {
            using (Form1 form = FormWithUsers())
            {
                // An empty password is refused and the login panel stays. With the right password
                // the panel is removed, and the User level shows only the whiteListItem and
                // chargingItem entries.
                LogIn(form, "operator", "");
                Assert.NotNull(Main(form, "PanelUpdateUserUI"));

                LogIn(form, "operator", "op-pass");
                Assert.Null(Main(form, "PanelUpdateUserUI"));
                Assert.True(Menu(form, "configMenu").Available);
                Assert.Equal(new[] { "whiteListItem", "chargingItem" },
                    Menu(form, "configMenu").DropDownItems.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.Name).ToArray());

                // Settings > User menu, after its OK.
                Show(form, "UpdateUserUI");
                // Showing the login screen again hides the configuration and file menus until
                // someone logs in.
                Assert.False(Menu(form, "configMenu").Available || Menu(form, "fileMenu").Available);

                // Logging in as installer on the same form switches to the Admin level, where
                // every configMenu entry is available.
                LogIn(form, "installer", "admin-pass");
                Assert.True(Menu(form, "configMenu").DropDownItems.Cast<ToolStripItem>().All(item => item.Available));
            }
        }

        /// <summary>
        /// The program reads its documents from Application.StartupPath, which under the test host
        /// is not the build folder; the documents are therefore read from the build folder here.
        /// </summary>
        [Fact]
        public void EachInfoViewOpensAndBackReturnsAndItsDocumentsReadInBothLanguages()
        {
            using (Form1 form = FormWithUsers())
            {
                // Each pair holds the handler to call and the name of the text box it must place
                // in the main panel. Back must then return to the login panel.
                foreach (string[] info in new[] { new[] { "faqItemToolStripMenuItem_Click", "faqTextBox" },
                    new[] { "imprintToolStripMenuItem_Click", "imprintTextBox" }, new[] { "agbToolStripMenuItem_Click", "agbTextBox" } })
                {
                    Call(form, info[0]);
                    Assert.NotNull(Main(form, info[1]));

                    Back(form);
                    Assert.NotNull(Main(form, "PanelUpdateUserUI"));
                }
            }
            // Each row holds the file base name, then the expected English and German text.
            // Language 1 reads the _en file against titles[1], and language 2 reads the _de file
            // against titles[2]; for example, Imprint_de.rtf must read Impressum.
            foreach (string[] titles in new[] { new[] { "FAQ", "FAQ", "Häufige Fragen" }, new[] { "Imprint", "Imprint", "Impressum" },
                new[] { "AGB", "Terms and conditions", "Allgemeine Geschäftsbedingungen" } })
            {
                for (int language = 1; language <= 2; language++)
                {
                    using (var box = new RichTextBox())
                    {
                        box.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, titles[0] + (language == 1 ? "_en.rtf" : "_de.rtf")), RichTextBoxStreamType.RichText);
                        // Trim ignores whitespace around the text extracted from the RTF.
                        Assert.Equal(titles[language], box.Text.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// The form gets the translator of translation.json beside the program, as Form1 makes it;
        /// under the test host Application.StartupPath is not the build folder.
        /// </summary>
        [Fact]
        public void LanguageSwitchRetranslatesTheMenusRebuildsTheOpenDocumentAndKeepsBack()
        {
            using (Form1 form = FormWithUsers())
            {
                var translator = new Translator(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "translation.json"));
                typeof(Form1).GetField("_translator", Private).SetValue(form, translator);
                Call(form, "imprintToolStripMenuItem_Click");
                Control english = Main(form, "imprintTextBox");

                Call(form, "germanToolStripMenuItem_Click");
                Control german = Main(form, "imprintTextBox");
                // A new control instance shows that the open document was rebuilt on the switch,
                // and the dlmItem text shows that the menus were retranslated.
                Assert.NotSame(english, german);
                Assert.Equal("Lastmanagement (DLM)", Menu(form, "configMenu", "dlmItem").Text);

                Call(form, "englishToolStripMenuItem_Click");
                Assert.NotSame(german, Main(form, "imprintTextBox"));
                Assert.Equal("Load management (DLM)", Menu(form, "configMenu", "dlmItem").Text);

                // After two switches, Back must still lead to the login panel.
                Back(form);
                Assert.NotNull(Main(form, "PanelUpdateUserUI"));
            }
        }

        /// <summary>
        /// Open data folder starts "explorer.exe" from PATH with the folder; here one that writes
        /// down what it was given stands in for it.
        /// </summary>
        [Fact]
        public void OpenDataFolderStartsExplorerOnTheFolderThatHoldsTheUsers()
        {
            string bin = Path.Combine(Path.GetTempPath(), "wvt-explorer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            string given = Path.Combine(bin, "given.txt");
            // The script writes its arguments to a .part file and renames it when done, so the
            // polling below never reads half a path.
            File.WriteAllText(Path.Combine(bin, "explorer.exe"), "#!/bin/sh\nprintf '%s' \"$*\" > '" + given + ".part' && mv '" + given + ".part' '" + given + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "explorer.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the temporary folder first in PATH means this explorer.exe is found before
            // any other.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                using (var form = new Form1())
                {
                    Call(form, "folderItem_Click");
                    // Polls up to 50 times at 100 ms, five seconds in all, for the script's output
                    // to appear.
                    for (int i = 0; i < 50 && !File.Exists(given); i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    // The path given must be Prirenia under _targetFilePath, and that folder must
                    // contain UserData.
                    Assert.Equal(Path.Combine(Field<string>(form, "_targetFilePath"), "Prirenia"), File.ReadAllText(given));
                    Assert.True(Directory.Exists(Path.Combine(File.ReadAllText(given), "UserData")));
                }
            }
            finally
            {
                // PATH belongs to the whole process, so it is restored even when an assert fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
