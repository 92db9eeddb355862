namespace SuperScrollView
{
    // The ranking of FamilyTotalRankView (63): RankPullToMore's rows (FamilyRankModel), asked of the total ranking.
    public class TotalRankPullToMore : RankPullToMore
    {
        /// <summary>
        /// Looked up on every access from the FamilyTotalRankView parent, not cached.
        /// </summary>
        private FamilyTotalRankView TotalView { get { return GetComponentInParent<FamilyTotalRankView>(); } }

        protected override DataSourceMgr DataSource { get { return TotalView.dataSourceMgr; } }
        protected override bool IsGetData { get { return TotalView.IsGetData; } }

        /// <summary>
        /// Same page rule as RankPullToMore, asked of the total-ranking view.
        /// </summary>
        protected override void LoadMore()
        {
            TotalView.UpdateMsgInfo(mPageNo + 1);
        }
    }
}
