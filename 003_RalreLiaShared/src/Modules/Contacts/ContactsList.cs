namespace RalreLia.Shared.Modules.Contacts
{
    /// <summary>
    /// A row of the contacts grid, and the base of the contact details. Id is the shared item id
    /// the client reads on every module; the server fills ContactId. RelatedCount is the number
    /// of items the contact is linked to, filled only when asked for.
    /// </summary>
    public class ContactsList
    {
        public int Id { get; set; }
        public int ContactId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneWork { get; set; }
        public int RelatedCount { get; set; }
    }
}
