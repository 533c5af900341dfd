/*
 * Lists article links from the start URL in args[0] under the category alias in args[1], then
 * fetches and prints each article's fields.
 */
#:project ../src/SERP.ContentService.Crawler.csproj
using SERP.ContentService.Crawler;

IParser parser = new VnexpressParser(null);
foreach (var link in await parser.GetArticleLinks(new CrawlUrl(1, args[1], args[0]))) {
    var article = await parser.GetArticle(link);
    Console.WriteLine($"{link.Url}\n  title: {article.Title}\n  date: {article.PublishOnDate:yyyy-MM-dd HH:mm}\n  lead: {article.Lead}\n  image: {article.ImageUrl}\n  caption: {article.ImageTitle}");
}
