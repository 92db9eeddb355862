// The total ranking's state: the child was found in the list.
public class FamilyTotalRankModel : Singleton<FamilyTotalRankModel> {

    public bool IsFindSelf = true;
}
