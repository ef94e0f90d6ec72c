/*
 * Checks that an online first start shows the home list, writes custom.css and custom.js into the
 * data directory, and opens the drawer on "home".
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsHomeWithLinksAndTheDrawer()
        {
            var phone = new Phone();

            Assert.Contains("== MainActivity", phone.Screen);
            Assert.Contains("headerImage: http://minecraft.calralia.com/images/header.png (67 bytes)", phone.Screen);
            Assert.Contains("recyclerView[0]: @drawable/calralia | Minecraft Wiki | Blocks, items and recipes", phone.Screen);
            // The trailing newline makes sure the item's text ends right after the title.
            Assert.Contains("recyclerView[1]: http://minecraft.calralia.com/images/Diamond.png | Diamond\n", phone.Screen);
            Assert.Contains("recyclerView[7]: http://minecraft.calralia.com/images/Web.png | Official Minecraft Site", phone.Screen);
            // The phone starts online by default, so the disconnected view must not appear.
            Assert.DoesNotContain("disconnectedTitle", phone.Screen);
            Assert.True(File.Exists(Path.Combine(phone.DataDir, "custom.css")));
            Assert.True(File.Exists(Path.Combine(phone.DataDir, "custom.js")));

            phone.Do("home");
            // Drawer items are listed one per line under the drawer's header, indented by two more
            // spaces than the line above them.
            Assert.Contains("drawer start open:\n  navigationRecycler: 7 items\n    navigationRecycler[0]: Home\n"
                + "    navigationRecycler[1]: Minecraft\n", phone.Screen);
            Assert.Contains("navigationRecycler[4]: Calralia\n", phone.Screen);
            Assert.Contains("navigationRecycler[6]: http://minecraft.calralia.com/images/Calralia.png | Contact Us", phone.Screen);
        }
    }
}
