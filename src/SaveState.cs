// Stand-in for the program's hidden string store. The real store's texts are not decoded here:
// every key gives a placeholder made from the key alone, so texts that the code compares stay
// equal for equal keys, and jobs that need the real text (help, the log viewer) cannot work.
namespace NorreRen
{
    internal static class SaveState
    {
        public static string GetString(int n)
        {
            return "#" + n;
        }
    }
}

namespace A
{
    internal static class cd6902a546ede1909a9c580067fafeed7
    {
        public static string c87d510cb08e608de64c6b52d25460f88(int n)
        {
            return "#" + n;
        }
    }
}
