namespace NextGenDMClientWebSvc
{
    /// <summary>
    /// Empty placeholder type with no members; it holds no enum values and only has a default
    /// constructor.
    /// </summary>
    public class CommonEnums
    {
        public CommonEnums()
        {
        }
    }
}
