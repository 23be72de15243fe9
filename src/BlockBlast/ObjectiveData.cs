namespace BlockBlast
{
    /// <summary>
    /// One objective of a level as the editors save it under "objs".
    /// </summary>
    public class ObjectiveData
    {
        public bool IsOn;
        public GameHandler.LevelObjective ObjectiveType;
        public PlayObject.PlayObjectType mainType;
        public PlayObject.PlayObjectColor subType;
        public int TotalCount;
        public int TotalTypes;
    }
}
