/*
 * Carries one parsed article; any property the parser leaves unset stays null, including the
 * nullable publish date.
 */
using System;

namespace SERP.ContentService.Entities {
    public class ArticleEntity {
        public string Title { get; set; }
        public string Lead { get; set; }
        public string ArticleContent { get; set; }
        public DateTime? PublishOnDate { get; set; }
        public string ImageUrl { get; set; }
        public string ImageTitle { get; set; }
    }
}
