namespace RalreLia.Shared.Modules.Contacts
{
    /// <summary>
    /// A contact search hit: either an existing contact (ModuleId Contacts, ContactId set) or a
    /// user migration that a contact can be made from (ModuleId UserMigrations, MigrationId set).
    /// </summary>
    public class ContactSearchViewDto
    {
        public int ModuleId { get; set; }
        public int ContactId { get; set; }
        public int MigrationId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }
}
