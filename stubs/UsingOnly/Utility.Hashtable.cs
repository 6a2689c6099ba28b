// Stand-in for Utility.Hashtable, which src/SlotChipUI.cs names only as the target of a using alias and never uses.
namespace Utility
{
    public class Hashtable : System.Collections.Hashtable { }
}
