/*
 * Compares two property values of type K and picks the comparison once, at construction. Strings
 * go through LogicalStringSorter.Instance and any other IComparable uses its own CompareTo. The
 * CompareProp override only runs the stored delegate.
 */
namespace Melmevan
{
    public class ComparablePropComparer<T, K> : PropComparer<T, K> where K : System.IComparable
    {
        protected System.Func<K, K, int> Comparor { get; set; }

        public ComparablePropComparer(string name, System.Type type)
            : base(name, type)
        {
            if (typeof(K) == typeof(string)) {
                this.Comparor = (K v1, K v2) => {
                    return LogicalStringSorter.Instance.Compare(v1, v2);
                };
            } else {
                this.Comparor = (K v1, K v2) => {
                    // v1 must be non-null here because CompareTo is called on it.
                    return v1.CompareTo(v2);
                };
            }
        }

        protected override int CompareProp(K v1, K v2)
        {
            return this.Comparor(v1, v2);
        }
    }
}
