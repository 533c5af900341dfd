/*
 * Base for site parsers: GetArticle creates an empty ArticleEntity and passes it to the subclass's
 * GetArticleContent to fill. Subclasses also supply link listing and date parsing, and fetch pages
 * through GetRawHtmlContent.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SERP.BaseCategory.Business;
using SERP.ContentService.Entities;

namespace SERP.ContentService.Crawler {
    public abstract class BaseParser {
        /// <summary>
        /// Static, so every parser instance and subclass shares one client.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        protected readonly IBaseCategoryService baseCategory;

        protected BaseParser(IBaseCategoryService baseCategory) {
            this.baseCategory = baseCategory;
        }

        public abstract Task<IEnumerable<CrawlUrl>> GetArticleLinks(CrawlUrl startUrl);

        public async Task<ArticleEntity> GetArticle(CrawlUrl link) {
            var article = new ArticleEntity();
            await GetArticleContent(article, link);
            return article;
        }

        protected abstract Task GetArticleContent(ArticleEntity article, CrawlUrl link);

        protected abstract DateTime? GetPublishOnDate(string publishOnDateText);

        /// <summary>
        /// Returns the response body as text; GetStringAsync throws on a non-success status code.
        /// </summary>
        protected Task<string> GetRawHtmlContent(string url) {
            return httpClient.GetStringAsync(url);
        }
    }
}
