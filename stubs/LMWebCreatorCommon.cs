// Stand-in for the host program's common assembly (LMWebCreatorCommon): the host is not to be had.
namespace LMWebCreatorCommon
{
    public class Context
    {
        public static Context CoreCtx { get; } = new Context();

        /// <summary>True while the host edits a mobile page.</summary>
        public bool IsMobile { get; set; }
    }
}
