namespace BookReader {
    /// <summary>
    /// A section of the book script (#Section id=.. flag=..), holding its pages: it runs its children together
    /// and ends when its pages are all read (its Pages is its main node).
    /// </summary>
    public class Section : Node {
        //the section's number (BookMenu's stage ranges and GoToSection count in these)
        public int id;
        public Pages pagesNode;

        public override void OnInit() {
            base.OnInit();
            pagesNode = children.Find(c => c is Pages) as Pages;
            mainNode = pagesNode;
        }

        protected override Status OnUpdate() {
            return TickChildren();
        }
    }
}
