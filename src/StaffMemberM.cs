[System.Serializable]
public class StaffMemberM
{
    public string code;
    public StaffDataM staffData;
}

[System.Serializable]
public class StaffDataM
{
    /// <summary>
    /// Index 0 is the group title, 1 the card picture address and 7 the value.
    /// </summary>
    public string[] mainStaticParams;
}
