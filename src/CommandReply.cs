namespace TouchKeyBoard
{
    /// <summary>
    /// The JSON reply of every route. ErrorCode 0 is success; Data carries a query's answer.
    /// </summary>
    public class CommandReply
    {
        public int ErrorCode { set; get; }
        public string ErrorString { set; get; }
        public object Data { set; get; }
    }
}
