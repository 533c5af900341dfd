/*
 * Immutable link record; the tests expect links listed from a start URL to keep its application id
 * and category alias.
 */
namespace SERP.ContentService.Crawler {
    public class CrawlUrl {
        public CrawlUrl(int applicationId, string categoryAlias, string url) {
            ApplicationId = applicationId;
            CategoryAlias = categoryAlias;
            Url = url;
        }

        public int ApplicationId { get; }
        public string CategoryAlias { get; }
        public string Url { get; }
    }
}
