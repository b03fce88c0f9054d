/*
 * Maps a module type, given as the ModuleType enum or its integer value, to the matching module
 * object held by the injected Api, and from there to that module's Links or Filters service. Each
 * method is a switch returning a property of _api and throwing ArgumentException for any value it
 * does not list, so a new module needs a case in every switch that should support it.
 */
using RalreLia.Api.Interfaces;
using RalreLia.Api.Modules;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using Links = RalreLia.Api.Modules.Shared.Links;
using System;

namespace RalreLia.Api.Projects
{
    public class ServiceLocator
    {
        /// <summary>
        /// The source of every module object; the locator keeps no other state and returns whatever
        /// these properties yield.
        /// </summary>
        private readonly Api _api;

        public ServiceLocator(Api api)
        {
            _api = api;
        }
        public ModuleBase Base(ModuleType module)
        {
            switch (module)
            {
                case ModuleType.Applications:
                    return _api.Applications;
                case ModuleType.UserMigrations:
                    return _api.UserMigrations;
                case ModuleType.Devices:
                    return _api.Devices;
                case ModuleType.Mailboxes:
                    return _api.Mailboxes;
                case ModuleType.BespokeModule:
                    return _api.Bespoke;
                case ModuleType.DeploymentUnits:
                    return _api.DeploymentUnits;
                case ModuleType.Defects:
                    return _api.Defects;
                case ModuleType.Tasks:
                    return _api.Tasks;
                case ModuleType.Contacts:
                    return _api.Contacts;
                default:
                    // Any unlisted value ends here, including a number cast to ModuleType that
                    // matches no member.
                    throw new ArgumentException( $"No Module Service for: {module}. #89814");
            }
        }

        /// <summary>
        /// Integer counterpart of the enum overload for callers holding a raw value; each case
        /// casts the enum member, so both overloads accept the same numbers, e.g.
        /// (int)ModuleType.Tasks returns _api.Tasks and any other integer throws.
        /// </summary>
        public ModuleBase Base(int module)
        {
            switch (module)
            {
                case (int) ModuleType.Applications:
                    return _api.Applications;
                case (int) ModuleType.UserMigrations:
                    return _api.UserMigrations;
                case (int)ModuleType.Devices:
                    return _api.Devices;
                case (int) ModuleType.Mailboxes:
                    return _api.Mailboxes;
                case (int) ModuleType.BespokeModule:
                    return _api.Bespoke;
                case (int) ModuleType.DeploymentUnits:
                    return _api.DeploymentUnits;
                case (int) ModuleType.Defects:
                    return _api.Defects;
                case (int) ModuleType.Tasks:
                    return _api.Tasks;
                case (int) ModuleType.Contacts:
                    return _api.Contacts;
                default:
                    throw new ArgumentException($"No Module Service for: {module}. #6bb11");
            }
        }

        /// <summary>
        /// Handles only five modules, fewer than Base: DeploymentUnits, Defects, Tasks and Contacts
        /// fall through to the ArgumentException, so callers must not request Links for them.
        /// </summary>
        public Modules.Shared.Links Links(ModuleType module)
        {
            switch (module)
            {
                case ModuleType.Applications:
                    return _api.Applications.Links;
                case ModuleType.UserMigrations:
                    return _api.UserMigrations.Links;
                case ModuleType.Devices:
                    return _api.Devices.Links;
                case ModuleType.Mailboxes:
                    return _api.Mailboxes.Links;
                case ModuleType.BespokeModule:
                    return _api.Bespoke.Links;
                default:
                    throw new ArgumentException($"No Links Service for: {module}");
            }
        }

        /// <summary>
        /// Each module's Filters is cast to IFilters&lt;TView&gt;, so TView must match the view
        /// type that module's filters use; a mismatch throws InvalidCastException at the cast
        /// rather than the ArgumentException below.
        /// </summary>
        public IFilters<TView> Filters<TView>(ModuleType module)
        {
            switch (module)
            {
                case ModuleType.Applications:
                    return (IFilters<TView>)_api.Applications.Filters;
                case ModuleType.UserMigrations:
                    return (IFilters<TView>)_api.UserMigrations.Filters;
                case ModuleType.Devices:
                    return (IFilters<TView>)_api.Devices.Filters;
                case ModuleType.Mailboxes:
                    return (IFilters<TView>)_api.Mailboxes.Filters;
                case ModuleType.BespokeModule:
                    return (IFilters<TView>)_api.Bespoke.Filters;
                case ModuleType.DeploymentUnits:
                    return (IFilters<TView>)_api.DeploymentUnits.Filters;
                case ModuleType.Defects:
                    return (IFilters<TView>)_api.Defects.Filters;
                case ModuleType.Tasks:
                    return (IFilters<TView>)_api.Tasks.Filters;
                case ModuleType.Contacts:
                    return (IFilters<TView>)_api.Contacts.Filters;
                default:
                    // Same fallback as Base, with a trailing code in the message that differs from
                    // the other switches.
                    throw new ArgumentException($"No Module Service for: {module}. #7605c");
            }
        }
    }
}
