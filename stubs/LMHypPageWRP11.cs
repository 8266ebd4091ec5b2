// Stand-in for the host program's page assembly (LMHypPageWRP11): the host is not to be had.
namespace LMHypPageWRP11
{
    public class CLMPage
    {
        public string WebResLang;
    }
}
