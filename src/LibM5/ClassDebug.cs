namespace LibM5
{
    /// <summary>
    /// Debug switch that ClassConnRas creates around its disconnect wait; Print says whether debug
    /// output is wanted.
    /// </summary>
    public class ClassDebug
    {
        public bool Print;

        public ClassDebug(bool Print)
        {
            this.Print = Print;
        }
    }
}
