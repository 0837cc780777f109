/*
 * Defines blog post 1, which passes fixed values to the base BlogPost constructor. The post shows
 * only for a child whose birth date is less than four days before the current UTC time.
 */
using System;
using FenraVel.Resx.Settings.Marketing.Blog;

namespace FenraVel.Common.PCL.Common.Services.Marketing.BlogPosts
{
    public class BlogPost_1 : global::FenraVel.Models.Setting.Marketing.Blog.BlogPost
    {
        public BlogPost_1()
            : base(1,
                TimeSpan.FromDays(3), "newborn-home",
                    Locale_BlogPostHeadlines.Post1_Headline_Html,
                    true, false)
        {

        }

        public override bool ShouldDisplayPost(global::FenraVel.Models.Setting.Child child)
        {
            // A child with no birth date never sees this post.
            if (child.BirthDate.HasValue)
            {
                DateTime birthDateUniveral = child.BirthDate.Value;

                // ToUniversalTime treats a date of unspecified kind as local time. For example, a
                // child born 3.5 days ago passes, and one born 4.0 days ago does not.
                if ((DateTime.UtcNow - birthDateUniveral.ToUniversalTime()).TotalDays < 4)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
