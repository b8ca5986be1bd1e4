using System.Reflection;
using System.Text.Json;

using static Wallbox_Verwaltungs_Tool.Tests.FormAccess;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    /// <summary>
    /// The File menu's save, new, load, export and import, run through Form1's own serialisation
    /// steps and the configuration classes, with a wallbox stand-in on 127.0.80.x. The handlers
    /// themselves open file dialogs, so the tests take their steps after the dialog.
    /// </summary>
    public class ParkFileTests
    {
        /// <summary>
        /// The options every File handler of Form1.MenuHandlers.cs gives JsonSerializer.
        /// </summary>
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        private static ChargingParkConfiguration Park(Form1 form)
        {
            return Field<ChargingParkConfiguration>(form, "_actualChargingParkConfiguration");
        }

        private static object Call(Form1 form, string method, object argument)
        {
            return typeof(Form1).GetMethod(method, Private).Invoke(form, new[] { argument });
        }

        /// <summary>
        /// Two wallboxes, the first with a password, and one meter, added as the Devices menus add them.
        /// </summary>
        private static Form1 FormWithPark(string ip, string serial, string password)
        {
            var form = new Form1();
            Park(form).AddWallboxToList(new Wallbox(serial, ip) { Password = password });
            Park(form).AddWallboxToList(new Wallbox("800000-089", "127.0.80.9"));
            var meter = new Meter();
            meter.SetValues("127.0.80.10", "502", "Modbus TCP meter", "Grid");
            Park(form).AddMeterToList(meter);
            return form;
        }

        private static void AssertSamePark(ChargingParkConfiguration park, string serial, string password)
        {
            Assert.Equal(new[] { serial, "800000-089" }, park.Wallboxes.Select(wallbox => wallbox.SerialNumber).ToArray());
            Assert.Equal(password, park.Wallboxes[0].Password);
            Assert.Equal("127.0.80.10:502 Grid", park.Meters.Select(meter => meter.Name + " " + meter.Location).Single());
        }

        [Fact]
        public void SavedParkHidesThePasswordAndLoadsBackAfterNew()
        {
            using (var standIn = new StandIn("127.0.80.2", "800000-081", "pw-80-hidden"))
            {
                Form1 form = FormWithPark(standIn.Ip, standIn.Serial, standIn.Password);
                // Save: serialise, then encrypt the passwords before the file is written.
                string saved = (string)Call(form, "EncryptJsonPasswords", JsonSerializer.Serialize(Park(form), Options));
                Assert.DoesNotContain(standIn.Password, saved);

                // New
                Park(form).ClearAll();
                Assert.Empty(Park(form).Wallboxes);
                Assert.Empty(Park(form).Meters);

                // Load: decrypt the passwords, then deserialise.
                var loaded = JsonSerializer.Deserialize<ChargingParkConfiguration>((string)Call(form, "DecryptJsonPasswords", saved), Options);
                AssertSamePark(loaded, standIn.Serial, standIn.Password);
                Wallbox wallbox = loaded.Wallboxes[0];
                // A fresh stand-in's first answer can outlast the program's one-second timeout.
                bool synchronized = false;
                for (int i = 0; i < 5 && !synchronized; i++)
                {
                    synchronized = wallbox.SynchronizeStateData();
                }
                Assert.True(synchronized);
            }
        }

        [Fact]
        public void ExportLimitedToUserImportsWithItsPasswordAndHidesTheAdminMenus()
        {
            Form1 form = FormWithPark("127.0.80.3", "800000-083", "pw-83");
            // Export, answering Yes to the user-view limitation: set for the serialisation only.
            Park(form).ViewLimitation = ChargingParkConfiguration.LimitationLevel.User;
            string exported = JsonEncryptor.EncryptJson(JsonSerializer.Serialize(Park(form), Options), "park-80");
            Park(form).ViewLimitation = ChargingParkConfiguration.LimitationLevel.None;

            // Import
            var imported = JsonSerializer.Deserialize<ChargingParkConfiguration>(JsonEncryptor.DecryptJson(exported, "park-80"), Options);
            AssertSamePark(imported, "800000-083", "pw-83");
            Assert.Equal(ChargingParkConfiguration.LimitationLevel.User, imported.ViewLimitation);

            // A User-limited import sets the menus of the User level.
            Call(form, "UpdateMenuStrip", User.UserLevel.User);
            var menus = Field<MenuStrip>(form, "menuStripMainMenu");
            var configMenu = menus.Items.Cast<ToolStripItem>().OfType<ToolStripMenuItem>().Single(item => item.Name == "configMenu");
            Assert.Equal(new[] { "whiteListItem", "chargingItem" },
                configMenu.DropDownItems.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.Name).ToArray());
        }
    }
}
