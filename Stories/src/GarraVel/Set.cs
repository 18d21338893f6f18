namespace GarraVel
{
    /// <summary>
    /// A mutable holder of one value, passed by reference.
    /// </summary>
    public class Set<T1>
    {
        public T1 o1;

        public Set(T1 o1)
        {
            this.o1 = o1;
        }
    }

    /// <summary>
    /// A mutable pair of values.
    /// </summary>
    public class Set<T1, T2>
    {
        public T1 o1;
        public T2 o2;

        public Set(T1 o1, T2 o2)
        {
            this.o1 = o1;
            this.o2 = o2;
        }
    }
}
