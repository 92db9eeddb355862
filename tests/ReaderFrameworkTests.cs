/*
 * Builds a book from a script written into the package folder and checks two things: the fields
 * and read or record progress that BookObject derives from it, and the node tree that NodeTree
 * builds from the same parsed data. The constructor writes the script as book.txt under the
 * package path and clears the shared page-complete dictionary. It then builds the BookObject and
 * the NodeTree, and installs the tree on ARReadController so controller calls reach these nodes.
 * Tests drive the tree by ticking the root between inputs such as OnComplete, SetCurrPageIndex and
 * Reset, then read each node's status.
 */
using System.Collections.Generic;
using System.IO;
using BookReader;
using UnityEngine;
using Xunit;

/// <summary>
/// The reader core (issue 8): a book package read into a BookObject, its node tree built and ticked through the
/// first commit's own nodes (Pages/Page, Group, Timer).
/// </summary>
public class ReaderFrameworkTests {
    /// <summary>
    /// Names both the package folder and the id passed to BookObject.
    /// </summary>
    const string Id = "b1";
    /// <summary>
    /// The #Parallel header carries the book attributes BookObject reads. Each leading tab nests a
    /// line under the line above, and each #Section line starts a root child. The root's children
    /// therefore are BookSetting at index 0, the idle Timer at 1, section id=1 at 2 and section
    /// id=2 at 3. The trailing Timer belongs to that last section. Page 2 has no key and is the
    /// only page with a chapter.
    /// </summary>
    const string Script =
        "#Parallel feature=newqualityread3 cover=c.png isBilingual=true readMode=1\n" +
        "BookSetting background=bg.png\n" +
        "Timer tag=idle timeout=2 mode=0\n" +
        "\tGroup mode=1\n" +
        "\t\tTimer tag=x\n" +
        "#Section id=1 flag=1000\n" +
        "Pages\n" +
        "\tPage index=1 key=p1 image=p1.png audio=p1.wav\n" +
        "\t\tGroup mode=1\n" +
        "\t\t\tTimer tag=a\n" +
        "\t\t\tTimer tag=b\n" +
        "#Section id=2 flag=2000\n" +
        "Pages\n" +
        "\tPage index=2 image=p2.png chapter=U&nbsp;1|L1|true\n" +
        "\t\tParallel\n" +
        "Timer tag=sectionTimer\n";

    /// <summary>
    /// xUnit constructs the class anew for each test, so every test gets its own book and tree
    /// built from the same script.
    /// </summary>
    readonly BookObject book;
    readonly NodeTree tree;

    public ReaderFrameworkTests() {
        TestApp.Fresh();
        Directory.CreateDirectory(Path.Combine(FileManager.PackagePath, Id));
        File.WriteAllText(Path.Combine(FileManager.PackagePath, Id, "book.txt"), Script);
        // PageNumModel is a singleton that survives between tests, so completion marks from an
        // earlier test would otherwise skew the progress numbers asserted below.
        Singleton<PageNumModel>.Instance.PageCompleteStateDic.Clear();
        book = new BookObject(Id);
        tree = new NodeTree(book.bookData);
        // Lets ReadEventActive("idle", ...) on the controller find the idle Timer in this tree.
        ARReadController.Instance.bookTree = tree;
    }

    /// <summary>
    /// Indices 2 and 3 are the two sections because BookSetting and the idle Timer come first among
    /// the root's children.
    /// </summary>
    Section SectionAt(int i) => (Section)tree.rootNode.children[i];

    [Fact]
    public void BookPackageGivesPagesMarkersChaptersAndProgress() {
        // Header values arrive typed: isBilingual=true becomes a bool and readMode=1 an int.
        Assert.Equal(("newqualityread3", "c.png", true, 1), (book.feature, book.cover, book.isBilingual, book.readMode));
        Assert.Equal(2, book.GetBookPageCount());
        Assert.Equal(new List<string> { "p1.png", "p2.png" }, book.pageImagesList);
        // Page 2 is the page without a key attribute, and it is the only one listed.
        Assert.Equal(new List<int> { 2 }, book.noMarkerPagesList);
        // Page 2's key is null because its line has no key; the audio and image names come
        // straight from the Page attributes.
        Assert.Equal(("p1", null, "p1.wav", "p2.png"), (book.GetPageKey(1), book.GetPageKey(2), book.GetCurPageAudio(1), book.GetPageImageName(2)));
        // The chapter value is kept exactly as written, with &nbsp; not unescaped.
        Assert.Equal("U&nbsp;1|L1|true", book.GetPageChapter(2));
        Assert.Single(book.ChapterDic);
        Assert.Equal("Group", book.GetPageData(1).children[0].typeName);
        Assert.Equal(2, book.getSectionsCount(new RangeInt(1, 1)));
        Assert.Equal(1, book.getSectionsCount(new RangeInt(2, 0)));

        // read state: as the reader marks pages complete; recorded: AudioRecord's files
        Assert.Equal((0, 0, false), (book.GetReadProgress(1), book.GetCurBookReadProcess(), book.ReadAllEnd()));
        // With page 1 marked complete, page 1 reports 100 and page 2 reports 0. The book reports 1
        // of 2 pages, which is 50, and ReadAllEnd stays false.
        Singleton<PageNumModel>.Instance.PageCompleteStateDic[1] = true;
        Assert.Equal((100, 0, 50, false), (book.GetReadProgress(1), book.GetReadProgress(2), book.GetCurBookReadProcess(), book.ReadAllEnd()));
        // With both pages marked, book progress reaches 100 and ReadAllEnd turns true.
        Singleton<PageNumModel>.Instance.PageCompleteStateDic[2] = true;
        Assert.Equal((100, true), (book.GetCurBookReadProcess(), book.ReadAllEnd()));
        // ReadAllRecordEnd checks for one <page>.mp3 per page under the book's record folder; the
        // file contents do not matter. With only 1.mp3 present it is false, and adding 2.mp3 makes
        // it true.
        Directory.CreateDirectory(Path.Combine(FileManager.RecordPath, Id));
        File.WriteAllText(Path.Combine(FileManager.RecordPath, Id, "1.mp3"), "x");
        Assert.False(book.ReadAllRecordEnd());
        File.WriteAllText(Path.Combine(FileManager.RecordPath, Id, "2.mp3"), "x");
        Assert.True(book.ReadAllRecordEnd());

        // no package: the installer's catch reports it
        Assert.ThrowsAny<IOException>(() => new BookObject("missing"));
    }

    [Fact]
    public void TreeRunsPagesAndStatusFlowsUp() {
        Assert.IsType<Parallel>(tree.rootNode);
        Assert.Equal("bg.png", ((BookSetting)tree.rootNode.children[0]).background);
        Assert.Equal((1, 1000, 2, 2000), (SectionAt(2).id, SectionAt(2).flag, SectionAt(3).id, SectionAt(3).flag));
        // SiblingsAction visits the other children of a's parent Group and leaves out a itself, so
        // only b is collected.
        Node a = tree.GetNodeByTag("a");
        Group group = (Group)tree.GetParentNode(a);
        var siblings = new List<Node>();
        tree.SiblingsAction(a, siblings.Add);
        Assert.Equal(new[] { tree.GetNodeByTag("b") }, siblings);

        Pages pages = SectionAt(2).pagesNode;
        var read = new List<int>();
        // The callback receives a page index each time a page completes, which lets the counts
        // below show how often it fires.
        pages.pageReadComplete = read.Add;
        tree.rootNode.Tick();
        // Selecting page 1 is what makes currPageNode that page.
        pages.SetCurrPageIndex(1);
        Page page = pages.currPageNode;
        Assert.Equal(Status.Running, tree.rootNode.Tick());
        // Group mode=1 here waits for both tags. After only "a" the page is still Running; after
        // "b" the group and page succeed, and page 1 is reported once.
        group.OnComplete("a");
        tree.rootNode.Tick();
        Assert.Equal(Status.Running, page.getStatus());
        group.OnComplete("b");
        tree.rootNode.Tick();
        Assert.Equal((Status.Success, Status.Success), (group.getStatus(), page.getStatus()));
        Assert.Equal(new[] { 1 }, read);
        // Section id=1 has one page, so its success follows that page's.
        Assert.Equal(Status.Success, SectionAt(2).getStatus());

        // Reset makes the section new: the page runs again and waits for both inputs; Stop ends it at once
        SectionAt(2).Reset();
        // Reset clears the selection too, so the page is chosen again before ticking.
        pages.SetCurrPageIndex(1);
        tree.rootNode.Tick();
        group.OnComplete("a");
        tree.rootNode.Tick();
        Assert.Equal((Status.Running, Status.Running), (group.getStatus(), page.getStatus()));
        // CurrPageComplete ends the page while its Group still waits for "b". The callback fires
        // again, so it runs for each completion, not once per page.
        pages.CurrPageComplete();
        tree.rootNode.Tick();
        Assert.Equal((Status.Running, Status.Success), (group.getStatus(), page.getStatus()));
        Assert.Equal(new[] { 1, 1 }, read);

        // a section ends with its pages, stopping its other nodes; the book goes on
        Node sectionTimer = tree.GetNodeByTag("sectionTimer");
        // Page 2's only child is an empty Parallel. A single tick therefore ends the section, and
        // sectionTimer is stopped with Success along with it.
        SectionAt(3).pagesNode.SetCurrPageIndex(2);
        Assert.Equal(Status.Running, tree.rootNode.Tick());
        Assert.Equal((Status.Success, Status.Success), (SectionAt(3).getStatus(), sectionTimer.getStatus()));
    }

    [Fact]
    public void ReadEventActiveRunsTimerChildrenAfterTimeout() {
        // timeout=2 with mode=0; its first child is the Group that must complete "x".
        var idle = (BookReader.Timer)tree.GetNodeByTag("idle");
        Group hint = (Group)idle.children[0];
        EngineHost.Step();
        // Activated by tag through the controller, which reaches the tree set in the constructor.
        ARReadController.Instance.ReadEventActive("idle", true);
        tree.rootNode.Tick();
        Assert.False(idle.isRun);
        // Enough frames to pass the timeout of 2, after which the next tick runs the timer's
        // children.
        EngineHost.RunFrames(70);
        tree.rootNode.Tick();
        Assert.True(idle.isRun);
        tree.rootNode.Tick();
        Assert.Equal(Status.Running, hint.getStatus());
        hint.OnComplete("x");
        tree.rootNode.Tick();   // the hint is done: the timer resets it and counts again
        Assert.Equal((false, Status.Running), (idle.isRun, hint.getStatus()));
        // Deactivating by the same tag turns the timer inactive.
        ARReadController.Instance.ReadEventActive("idle", false);
        Assert.False(idle.GetActive());
    }
}
