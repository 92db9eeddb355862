// The kind of book being read (BuyBookZIPModel.bookType): a book on its own, a book of a
// bought reading plan, or a book of a plan that is only being looked at (not bought).
public enum BookType {
    NormalBook = 0,
    ReadPlanBook = 1,
    NOBUY = 2,
}
