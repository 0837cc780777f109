using System;
using FenraVel.Models.Setting;

namespace FenraVel.Models.Setting.Marketing.Blog
{
    /// <summary>
    /// A post of the blog that the app offers; each post decides for which child it is shown.
    /// </summary>
    public abstract class BlogPost
    {
        protected BlogPost(int postNumber, TimeSpan displayFor, string postRelativeUrl, string headlineHtml,
                           bool isOnboardingPost, bool isHeadlineOnly)
        {
            PostNumber = postNumber;
            DisplayFor = displayFor;
            PostRelativeUrl = postRelativeUrl;
            HeadlineHtml = headlineHtml;
            IsOnboardingPost = isOnboardingPost;
            IsHeadlineOnly = isHeadlineOnly;
        }

        public int PostNumber { get; }

        /// <summary>
        /// How long the post stays offered once shown.
        /// </summary>
        public TimeSpan DisplayFor { get; }

        public string PostRelativeUrl { get; }

        public string HeadlineHtml { get; }

        public bool IsOnboardingPost { get; }

        public bool IsHeadlineOnly { get; }

        public abstract bool ShouldDisplayPost(Child child);
    }
}
