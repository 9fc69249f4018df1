/*
 * Symbols carry only a name, which the Scanner upper-cases.
 */
namespace DORROTRA.ILISP {
    public class Symbol {
        public string Name;

        public Symbol (string _name) { Name = _name; }
    }
}
