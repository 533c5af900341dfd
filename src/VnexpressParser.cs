/*
 * Scrapes a news site with AngleSharp, using the base class's GetRawHtmlContent to download each
 * page. GetArticleLinks parses a listing page and turns every matching headline link into a
 * CrawlUrl that keeps the start URL's ApplicationId and CategoryAlias. GetArticleContent fills the
 * given ArticleEntity in place from the detail page. It hands the date text to GetPublishOnDate,
 * which splits it into a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SERP.BaseCategory.Business;
using SERP.ContentService.Entities;
using AngleSharp;
using AngleSharp.Dom;

namespace SERP.ContentService.Crawler {
    public class VnexpressParser : BaseParser, IParser {
        public VnexpressParser(IBaseCategoryService baseCategory) : base(baseCategory) {
        }

        public async override Task<IEnumerable<CrawlUrl>> GetArticleLinks(CrawlUrl startUrl) {
            var raw = await GetRawHtmlContent(startUrl.Url);
            var config = Configuration.Default;
            var document = await BrowsingContext.New(config).OpenAsync(req => req.Content(raw));
            var hrefs = document.QuerySelectorAll("article.item-news h2 a").Attr("href");
            // Each href is passed through unchanged, so relative links stay relative.
            return hrefs.Select(x => new CrawlUrl(startUrl.ApplicationId, startUrl.CategoryAlias, x));
        }

        protected override async Task GetArticleContent(ArticleEntity article, CrawlUrl link) {
            var raw = await GetRawHtmlContent(link.Url);
            var config = Configuration.Default;
            var document = await BrowsingContext.New(config).OpenAsync(req => req.Content(raw));

            // A page without a non-blank title returns early and leaves the article's fields as
            // they were.
            if (string.IsNullOrWhiteSpace(document.QuerySelector("section.page-detail h1.title-detail")?.InnerHtml)) {
                return;
            }

            article.Title = document.QuerySelector("section.page-detail h1.title-detail").InnerHtml;
            article.Lead = document.QuerySelector("section.page-detail p.description").InnerHtml;
            article.ArticleContent = document.QuerySelector("section.page-detail article").InnerHtml;
            var publishOnDateText = document.QuerySelector("section.page-detail .date")?.InnerHtml;
            article.PublishOnDate = GetPublishOnDate(publishOnDateText);

            // The image URL and caption come from the first match inside the article, and each is
            // set only when non-blank, so an earlier value survives.
            if (!string.IsNullOrWhiteSpace(document.QuerySelector("section.page-detail article img")?.GetAttribute("src"))) {
                article.ImageUrl = document.QuerySelector("section.page-detail article img").GetAttribute("src");
            }
            if (!string.IsNullOrWhiteSpace(document.QuerySelector("section.page-detail article figcaption p.Image")?.InnerHtml)) {
                article.ImageTitle = document.QuerySelector("section.page-detail article figcaption p.Image").InnerHtml;
            }
        }

        /// <summary>
        /// Only blank text yields null; text without the expected separators makes Substring or
        /// int.Parse throw.
        /// </summary>
        protected override DateTime? GetPublishOnDate(string publishOnDateText) {
            if (string.IsNullOrWhiteSpace(publishOnDateText)) {
                return null;
            }
            // Drops everything through the first comma, so "Wd, 5/6/2021, 14:30 (TZ)" becomes
            // "5/6/2021, 14:30 (TZ)".
            var trimText = publishOnDateText.Substring(publishOnDateText.IndexOf(", ") + 2);
            // The time lies between the next ", " and " (", giving "14:30".
            var publishOnTime = trimText.Substring(trimText.IndexOf(", ") + 2, trimText.IndexOf(" (") - trimText.IndexOf(", ") - 2);
            var publishDate = trimText.Substring(0, trimText.IndexOf(", "));
            // The date is read as day/month/year, so "5/6/2021" means 5 June.
            var year = int.Parse(publishDate.Substring(publishDate.LastIndexOf("/") + 1));
            var month = int.Parse(publishDate.Substring(publishDate.IndexOf("/") + 1, publishDate.LastIndexOf("/") - publishDate.IndexOf("/") - 1));
            var day = int.Parse(publishDate.Substring(0, publishDate.IndexOf("/")));
            var hour = int.Parse(publishOnTime.Substring(0, publishOnTime.IndexOf(":")));
            var minute = int.Parse(publishOnTime.Substring(publishOnTime.IndexOf(":") + 1));
            // The zone text in parentheses is discarded and the kind is left unspecified, so no
            // conversion is applied.
            return new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Unspecified);
        }
    }
}
