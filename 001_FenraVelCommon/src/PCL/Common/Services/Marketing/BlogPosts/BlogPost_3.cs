/*
 * Defines blog post 3, which passes fixed values to the base BlogPost constructor. The post shows
 * only while the child's age, measured from the birth date in UTC, is at least six and under ten
 * days.
 */
using System;
using FenraVel.Resx.Settings.Marketing.Blog;

namespace FenraVel.Common.PCL.Common.Services.Marketing.BlogPosts
{
    public class BlogPost_3 : global::FenraVel.Models.Setting.Marketing.Blog.BlogPost
    {

        public BlogPost_3()
            : base(3,
                TimeSpan.FromDays(3), "how-much-should-baby-eat",
                    Locale_BlogPostHeadlines.Post3_Headline_Html,
                    true, false)
        { }


        public override bool ShouldDisplayPost(global::FenraVel.Models.Setting.Child child)
        {
            // Without a birth date the method returns false, whatever the date is.
            if (child.BirthDate.HasValue)
            {
                DateTime birthDateUniveral = child.BirthDate.Value;

                double daysOld = (DateTime.UtcNow - birthDateUniveral.ToUniversalTime()).TotalDays;

                // Post 3 picks up at 6.0 days, where post 2 stops. It covers 6.0 up to 9.99 days,
                // and at 10.0 the child moves to post 4.
                if (daysOld >= 6 && daysOld < 10)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
