namespace TouchKeyBoard
{
    /// <summary>
    /// One entry of config/WhiteList.json: an element that shows the keyboard when it gets the
    /// focus. A field left null matches any element.
    /// </summary>
    public class WhiteListItem
    {
        public string className { set; get; }
        public string id { set; get; }
        public string name { set; get; }
        public string type { set; get; }
    }
}
