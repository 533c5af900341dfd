using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SERP.ContentService.Crawler;
using Xunit;

namespace SERP.ContentService.Crawler.Tests {
    public class VnexpressParserTests : IDisposable {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> pages = new Dictionary<string, string>();
        private readonly IParser parser = new VnexpressParser(null);
        private readonly string root;

        public VnexpressParserTests() {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            root = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            listener.Prefixes.Add(root);
            listener.Start();
            _ = Serve();
        }

        private async Task Serve() {
            while (listener.IsListening) {
                var context = await listener.GetContextAsync();
                var body = Encoding.UTF8.GetBytes(pages[context.Request.Url.AbsolutePath]);
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();

        private Task<Entities.ArticleEntity> Read(string detail) {
            pages["/article.html"] = $"<html><body><section class=\"page-detail\">{detail}</section></body></html>";
            return parser.GetArticle(new CrawlUrl(1, "thoi-su", root + "article.html"));
        }

        [Fact]
        public async Task ListsOnlyHeadlineLinksOfNewsItems() {
            pages["/category.html"] = "<article class=\"item-news\"><h2 class=\"title-news\"><a href=\"https://example.test/a.html\">A</a></h2><p><a href=\"/x.html\">x</a></p></article>"
                + "<article class=\"item-news\"><h2><a href=\"/b.html\">B</a></h2></article>"
                + "<article class=\"other\"><h2><a href=\"/c.html\">C</a></h2></article><h2><a href=\"/d.html\">D</a></h2>";
            var links = (await parser.GetArticleLinks(new CrawlUrl(7, "thoi-su", root + "category.html"))).ToList();
            Assert.Equal(new[] { "https://example.test/a.html", "/b.html" }, links.Select(x => x.Url));
            Assert.All(links, x => Assert.Equal((7, "thoi-su"), (x.ApplicationId, x.CategoryAlias)));
        }

        [Fact]
        public async Task ReadsEveryFieldOfAnArticle() {
            var article = await Read("<span class=\"date\">Thứ hai, 5/7/2021, 08:05 (GMT+7)</span><h1 class=\"title-detail\">Tiêu đề</h1><p class=\"description\">Lead</p>"
                + "<article class=\"fck_detail\"><p>Body</p><figure><img src=\"/1.jpg\"><figcaption><p class=\"Image\">Caption</p></figcaption></figure><img src=\"/2.jpg\"></article>");
            Assert.Equal("Tiêu đề", article.Title);
            Assert.Equal("Lead", article.Lead);
            Assert.Equal("<p>Body</p><figure><img src=\"/1.jpg\"><figcaption><p class=\"Image\">Caption</p></figcaption></figure><img src=\"/2.jpg\">", article.ArticleContent);
            Assert.Equal(new DateTime(2021, 7, 5, 8, 5, 0), article.PublishOnDate);
            Assert.Equal("/1.jpg", article.ImageUrl);
            Assert.Equal("Caption", article.ImageTitle);
        }

        [Fact]
        public async Task LeavesTheArticleUntouchedWithoutATitleHeading() {
            var article = await Read("<p class=\"description\">Lead</p><article><p>Body</p><img src=\"/1.jpg\"></article>");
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
