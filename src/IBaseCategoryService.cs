namespace SERP.BaseCategory.Business {
    // Handed in by the library's caller; the parsers call none of its members.
    public interface IBaseCategoryService {
    }
}
