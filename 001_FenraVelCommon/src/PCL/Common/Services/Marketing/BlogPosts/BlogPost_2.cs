/*
 * Defines blog post 2, which passes fixed values to the base BlogPost constructor. The post shows
 * only while the child's age, measured from the birth date in UTC, is at least four and under six
 * days.
 */
using System;
using FenraVel.Resx.Settings.Marketing.Blog;

namespace FenraVel.Common.PCL.Common.Services.Marketing.BlogPosts
{
    public class BlogPost_2 : global::FenraVel.Models.Setting.Marketing.Blog.BlogPost
    {
        public BlogPost_2()
            : base(2,
                TimeSpan.FromDays(3), "when-feed-baby",
                    Locale_BlogPostHeadlines.Post2_Headline_Html,
                    true, false)
        {

        }

        public override bool ShouldDisplayPost(global::FenraVel.Models.Setting.Child child)
        {
            if (child.BirthDate.HasValue)
            {
                DateTime birthDateUniveral = child.BirthDate.Value;

                // The age is fractional days, so a child born 4 days and 12 hours ago gives 4.5.
                double daysOld = (DateTime.UtcNow - birthDateUniveral.ToUniversalTime()).TotalDays;

                // The range is half-open, so it continues exactly where post 1's "under 4" ends:
                // 5.9 days passes, and 6.0 days falls to post 3.
                if (daysOld >= 4 && daysOld < 6)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
