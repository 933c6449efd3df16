/*
 * Declares two field-only data classes, each holding a poker value with either its source type and
 * index or its region and dummy ids.
 */
namespace Modules_Dummy
{
    public class DummyPokerSuitData
    {
        public int fromType;
        public int index;
        public int value;
    }

    public class DummySavePokerData
    {
        public int regionId;
        public int dummyId;
        public int pokerValue;
    }
}
