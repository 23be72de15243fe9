namespace BlockBlast
{
    /// <summary>
    /// A count shared by reference: changes still running raise it and lower it when done.
    /// </summary>
    public class CounterByReferance
    {
        public int Count;
    }
}
