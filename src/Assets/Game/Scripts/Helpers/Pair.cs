/*
 * Immutable two-value struct whose equality and hash code depend on both items, so pairs can serve
 * as dictionary keys or set members. Equals(object), Equals(Pair) and != all route through
 * operator ==, which compares items with object.Equals, so two nulls count as equal.
 */
namespace Assets.Game.Scripts.Helpers
{
    public struct Pair<T1, T2>
    {
        private readonly T1 item1;

        private readonly T2 item2;

        public Pair(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        public T1 Item1
        {
            get { return item1; }
        }

        public T2 Item2
        {
            get { return item2; }
        }

        public override string ToString()
        {
            return string.Format("Pair({0}, {1})", Item1, Item2);
        }

        public override int GetHashCode()
        {
            // Combines both item hashes as (17 * 23 + h1) * 23 + h2, with a null item counting as
            // 0; e.g. h1 = 1, h2 = 2 gives 392 * 23 + 2 = 9018.
            var hashCode = 17;
            hashCode = hashCode * 23 + (item1 == null ? 0 : item1.GetHashCode());
            hashCode = hashCode * 23 + (item2 == null ? 0 : item2.GetHashCode());
            return hashCode;
        }

        public override bool Equals(object o)
        {
            // A null argument or one of another type fails this test and yields false.
            if(!(o is Pair<T1, T2>))
                return false;
            Pair<T1, T2> that = (Pair<T1, T2>)o;
            return this == that;
        }

        public bool Equals(Pair<T1, T2> other)
        {
            return this == other;
        }

        public static bool operator ==(Pair<T1, T2> a, Pair<T1, T2> b)
        {
            if (a.item1 == null && b.item1 != null)
            {
                return false;
            }
            
            if (a.item2 == null && b.item2 != null)
            {
                return false;
            }

            return object.Equals(a.item1, b.item1) && object.Equals(a.item2, b.item2);
        }

        public static bool operator !=(Pair<T1, T2> a, Pair<T1, T2> b)
        {
            return !(a == b);
        }
    }
}
