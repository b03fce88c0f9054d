/*
 * Describes an item tied to one project, with an optional assignee and two optional delegates held
 * as Guids, a flag that blocks new links, and lock, archive and delete flags.
 */
using System;

namespace RalreLia.Shared.Interfaces
{
    public interface IMultiProject
    {
        public int Id { get; }
        public int ProjectId { get; set; }
        public Guid? AssignedToId { get; set; }
        public Guid? DelegateTo1Id { get; set; }
        public Guid? DelegateTo2Id { get; set; }
        public bool PreventNewLinks { get; set; }
        bool IsArchived { get; set; }
        bool IsDeleted { get; set; }
        bool IsLocked { get; set; }


    }
}
