/*
 * Runs VnexpressParser against a local HttpListener that answers every request with the current
 * value of page. Each test sets page, then calls the parser with the server root as its URL.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace SERP.ContentService.Crawler.Tests {
    public class VnexpressParserTests : IDisposable {
        private readonly HttpListener listener = new HttpListener();
        private readonly IParser parser = new VnexpressParser(null);
        private readonly string root;
        private string page;

        public VnexpressParserTests() {
            // Binding to port 0 lets the OS pick a free port; stopping it right away frees that
            // port for the HttpListener prefix.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            root = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            listener.Prefixes.Add(root);
            listener.Start();
            // Serve runs in the background, unawaited, for the life of the test instance.
            _ = Serve();
        }

        private async Task Serve() {
            while (listener.IsListening) {
                var context = await listener.GetContextAsync();
                context.Response.ContentType = "text/html; charset=utf-8";
                // The request path is ignored, so the root URL stands in for both listing pages
                // and article pages.
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(page));
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();

        private Task<Entities.ArticleEntity> Read(string detail) {
            // Article markup here always sits inside section.page-detail.
            page = $"<section class=\"page-detail\">{detail}</section>";
            return parser.GetArticle(new CrawlUrl(1, "thoi-su", root));
        }

        [Fact]
        public async Task ListsOnlyHeadlineLinksOfNewsItems() {
            // Only h2 anchors inside article.item-news count. The bare link after the h2 and the
            // h2 in a plain article are skipped, and /3 comes back relative, unresolved.
            page = "<article class=\"item-news\"><h2><a href=\"http://x/1\"></a></h2><a href=\"/2\"></a></article>"
                + "<article class=\"item-news\"><h2><a href=\"/3\"></a></h2></article><article><h2><a href=\"/4\"></a></h2></article>";
            var links = (await parser.GetArticleLinks(new CrawlUrl(7, "thoi-su", root))).ToList();
            Assert.Equal(new[] { "http://x/1", "/3" }, links.Select(x => x.Url));
            Assert.All(links, x => Assert.Equal((7, "thoi-su"), (x.ApplicationId, x.CategoryAlias)));
        }

        [Fact]
        public async Task ReadsEveryFieldOfAnArticle() {
            // Only the first img, inside the figure, gives ImageUrl and the caption; /2.jpg is
            // ignored, and the body is kept as raw inner HTML.
            var body = "<p>Body</p><figure><img src=\"/1.jpg\"><figcaption><p class=\"Image\">Caption</p></figcaption></figure><img src=\"/2.jpg\">";
            // The date reads day first: 5/7/2021 08:05 must become 5 July 2021 at 08:05, without
            // the weekday and GMT+7 parts.
            var article = await Read($"<span class=\"date\">Thứ hai, 5/7/2021, 08:05 (GMT+7)</span><h1 class=\"title-detail\">Tiêu đề</h1><p class=\"description\">Lead</p><article>{body}</article>");
            Assert.Equal(("Tiêu đề", "Lead", body), (article.Title, article.Lead, article.ArticleContent));
            Assert.Equal(new DateTime(2021, 7, 5, 8, 5, 0), article.PublishOnDate);
            Assert.Equal(("/1.jpg", "Caption"), (article.ImageUrl, article.ImageTitle));
        }

        [Fact]
        public async Task LeavesTheArticleUntouchedWithoutATitleHeading() {
            var article = await Read("<p class=\"description\">Lead</p><article><p>Body</p><img src=\"/1.jpg\"></article>");
            // Without h1.title-detail no field is set, not even the lead or body that are present;
            // new string[5] is five nulls.
            Assert.Equal(new string[5], new[] { article.Title, article.Lead, article.ArticleContent, article.ImageUrl, article.ImageTitle });
            Assert.Null(article.PublishOnDate);
        }

        [Fact]
        public async Task LeavesDateAndImageNullWhenThePageHasNone() {
            var article = await Read("<h1 class=\"title-detail\">T</h1><p class=\"description\">L</p><article><p>B</p></article>");
            Assert.Equal("T", article.Title);
            Assert.Null(article.PublishOnDate);
            Assert.Null(article.ImageUrl);
        }
    }
}
