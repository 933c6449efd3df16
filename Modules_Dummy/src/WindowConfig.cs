/*
 * Holds asset bundle paths for the Dummy module's windows, such as the one UIDummyTableList
 * returns from Bundle.
 */
namespace Modules_Dummy {
    internal class WindowConfig {
        public const string UIDummy = "Modules_Dummy/DummyTable/UIDummy";
        
        public const string UIDummyResult = "Modules_Dummy/DummyResult/UIDummyResult";
        public const string UIDummyTableRule = "Modules_Dummy/DummyTable/UIDummyTableRule";
        public const string UIDummyTableList  = "Modules_Dummy/DummyTableList/UIDummyTableList";
    }
}
