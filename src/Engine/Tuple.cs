namespace Engine
{
    /// <summary>
    /// A pair whose values can be changed in place (and passed by reference).
    /// </summary>
    public class Tuple<T1, T2>
    {
        public T1 first;
        public T2 second;

        public Tuple(T1 first, T2 second)
        {
            this.first = first;
            this.second = second;
        }
    }
}
