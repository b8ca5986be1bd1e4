using System.Reflection;
using System.Threading.Tasks;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    public class WallboxSearchTests
    {
        [Fact]
        public void SearchFindsTheStandInsOverMdnsAndLeavesOutOtherNames()
        {
            using (new StandIn("127.0.40.2", "100000-041", "secret"))
            using (new StandIn("127.0.40.3", "1000000x042", "secret"))
            using (new StandIn("127.0.40.4", "printer", "secret"))
            {
                var form = new Form1();
                MethodInfo search = typeof(Form1).GetMethod("WallboxSearch", BindingFlags.NonPublic | BindingFlags.Instance);

                // As the menu handler does, the search runs without the UI thread waiting on it.
                Task.Run(() => (Task)search.Invoke(form, null)).Wait();

                var found = (List<MdnsDataStruct>)typeof(Form1).GetField("_dnsDataList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                // Stand-ins of other test classes may answer too; only this test's are compared.
                Assert.Equal(new[] { "100000-041 127.0.40.2", "1000000x042 127.0.40.3" },
                    found.Where(entry => entry.Ip.StartsWith("127.0.40.")).Select(entry => entry.SerialNumber + " " + entry.Ip).OrderBy(entry => entry).ToArray());
            }
        }
    }
}
