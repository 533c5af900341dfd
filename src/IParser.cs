/*
 * Callers list article links from a start page, then fetch each returned link as an ArticleEntity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SERP.ContentService.Entities;

namespace SERP.ContentService.Crawler {
    public interface IParser {
        Task<IEnumerable<CrawlUrl>> GetArticleLinks(CrawlUrl startUrl);
        Task<ArticleEntity> GetArticle(CrawlUrl link);
    }
}
