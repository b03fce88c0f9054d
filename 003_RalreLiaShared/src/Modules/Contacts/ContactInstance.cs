namespace RalreLia.Shared.Modules.Contacts
{
    /// <summary>
    /// A contact as linked to one item, with the type of the link (e.g. owner, tester). Id is the
    /// link's own id.
    /// </summary>
    public class ContactInstance
    {
        public int Id { get; set; }
        public int ContactId { get; set; }
        public int InstanceId { get; set; }
        public int ContactTypeId { get; set; }
        public string ContactType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneWork { get; set; }
    }
}
