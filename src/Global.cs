/*
 * Holds shared save settings: the device StartScreen stores once it is chosen, three slot names
 * collected in slotList, and the container name.
 */
using EasyStorage;

namespace test
{
    public class Global
    {
        //Save Stuff
        public static IAsyncSaveDevice SaveDevice;
        public static string slot1 = "testSlot1Save";
        public static string slot2 = "testSlot2Save";
        public static string slot3 = "testSlot3Save";
        public static string[] slotList = { slot1, slot2, slot3 };
        public static string containerName = "test_Save";  
    }
}
