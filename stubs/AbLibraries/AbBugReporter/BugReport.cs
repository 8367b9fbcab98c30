// Stand-in for the maker's AbBugReporter library (not available): one bug report as text.
namespace AbBugReporter
{
    public class BugReport
    {
        public BugReport(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
