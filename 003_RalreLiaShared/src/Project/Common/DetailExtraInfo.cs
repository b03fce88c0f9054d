namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// One row of the extra lists a details record carries per tab (attachments, tasks, contacts
    /// and the like). Id is the row's own item; IdAlt is a second key where the row needs one, such
    /// as the instance an attachment hangs off.
    /// </summary>
    public class DetailExtraInfo
    {
        public int Id { get; set; }
        public int IdAlt { get; set; }
        public string Title { get; set; }
        public string AltName { get; set; }
    }
}
