/*
 * Defines blog post 4, which passes fixed values to the base BlogPost constructor, including a
 * four-day span. The post shows only while the child's age, measured from the birth date in UTC,
 * is at least ten and under fourteen days.
 */
using System;
using FenraVel.Resx.Settings.Marketing.Blog;

namespace FenraVel.Common.PCL.Common.Services.Marketing.BlogPosts
{
    public class BlogPost_4 : global::FenraVel.Models.Setting.Marketing.Blog.BlogPost
    {
        public BlogPost_4()
            : base(4,
                TimeSpan.FromDays(4), "how-to-bathe-newborn",
                    Locale_BlogPostHeadlines.Post4_Headline_Html,
                    true, false)
        { }

        public override bool ShouldDisplayPost(global::FenraVel.Models.Setting.Child child)
        {
            // Without a birth date the method returns false, whatever the date is.
            if (child.BirthDate.HasValue)
            {
                DateTime birthDateUniveral = child.BirthDate.Value;

                double daysOld = (DateTime.UtcNow - birthDateUniveral.ToUniversalTime()).TotalDays;

                // The range is half-open: 10.0 days passes and 14.0 days does not. For example, a
                // child aged 13.9 days still sees this post.
                if (daysOld >= 10 && daysOld < 14)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
