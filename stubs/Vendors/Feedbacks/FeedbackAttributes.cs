// Stand-in for the Feedbacks editor attributes: the menu path and help text of a feedback class.
using System;

namespace MoreMountains.Feedbacks
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackPathAttribute : Attribute
    {
        public string Path;

        public FeedbackPathAttribute(string path) => Path = path;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class FeedbackHelpAttribute : Attribute
    {
        public string HelpText;

        public FeedbackHelpAttribute(string helpText) => HelpText = helpText;
    }
}
