namespace BRISATIX.ECAD.SQLServerDB
{
    public class OperatorDB
    {
        /// <summary>
        /// Action codes passed to the Save* methods.
        /// </summary>
        public enum Action
        {
            Delete = -1,
            Update = 0,
            Add = 1
        }
    }
}
