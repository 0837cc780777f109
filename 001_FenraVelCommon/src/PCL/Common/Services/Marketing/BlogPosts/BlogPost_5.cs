/*
 * Defines blog post 5, which passes fixed values to the base BlogPost constructor. The post shows
 * only while the child's age, measured from the birth date in UTC, is strictly between fourteen
 * and thirty-five days.
 */
using System;
using FenraVel.Resx.Settings.Marketing.Blog;

namespace FenraVel.Common.PCL.Common.Services.Marketing.BlogPosts
{
    public class BlogPost_5 : global::FenraVel.Models.Setting.Marketing.Blog.BlogPost
    {

        public BlogPost_5()
            : base(5,
                TimeSpan.FromDays(3), "crying-baby",
                    Locale_BlogPostHeadlines.Post5_Headline_Html,
                    true, false)
        { }

        public override bool ShouldDisplayPost(global::FenraVel.Models.Setting.Child child)
        {
            // Without a birth date the method returns false, whatever the date is.
            if (child.BirthDate.HasValue)
            {
                DateTime birthDateUniveral = child.BirthDate.Value;

                double daysOld = (DateTime.UtcNow - birthDateUniveral.ToUniversalTime()).TotalDays;

                // Both bounds are exclusive. A child exactly 14.0 days old therefore matches
                // neither post 4 nor this post, while 14.1 days passes.
                if (daysOld > 14 && daysOld < 35)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
