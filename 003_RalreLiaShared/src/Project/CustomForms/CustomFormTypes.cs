using RalreLia.Shared.Enum;
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.CustomForms
{
    /// <summary>
    /// Static class containing custom form fields.
    /// </summary>
    public static class CustomFormTypes
    {
        /// <summary>
        /// Is an extension Connector or servicing tab/field.
        /// </summary>
        /// <param name="cfId"></param>
        /// <returns></returns>
        public static bool IsGlobalExtCustomForm(int cfId)
        {
            // True only for ids 1 (ExtensionConnectorSettings) and 2 (ExtensionServicingSettings).
            // The plugin and custom extension settings (3 and 4) are global extension forms too,
            // but they return false.
            if (cfId == ExtensionConnectorSettings.Id || cfId == ExtensionServicingSettings.Id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Does the id exist.
        /// </summary>
        /// <param name="cfId"></param>
        /// <returns></returns>
        public static bool IsCustomFormIdValid(int cfId)
        {
            // Only ids of forms registered in CustomFormTypeDictionary count as valid. The check
            // is a linear scan of that dictionary, so a form declared as a field but never added
            // to it reports false here.
            foreach (KeyValuePair<string, CustomFormType> kvp in CustomFormTypeDictionary)
            {
                if (cfId == kvp.Value.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the CustomFormType object by name.
        /// </summary>
        /// <param name="name">Exact name of the Custom Form Type. (e.g. ExtensionConnectorSettings.Name). Can also be a case insensitive name (e.g. ApplicationDiscovery, ApplicationDiscoveryTab</param>
        /// <param name="customFormType">CustomFormType object to return.</param>
        /// <returns>True if found the Custom Form Type with the given id. Output CustomFormType object when true.</returns>
        public static bool TryGetCustomFormType(string name, out CustomFormType customFormType)
        {
            // Not as efficient as a single dictionary since it will check both name and code during the same dictionary iteration.
            foreach (KeyValuePair<string, CustomFormType> kvp in CustomFormTypeDictionary)
            {
                // A null name never matches, because string.Equals with a null argument returns
                // false, so null input ends with a null out value and false. Each entry's Name is
                // tested before its Code. The first entry that matches on either one wins, in
                // dictionary enumeration order. The comparison uses the current culture, ignoring
                // case, so "applicationdiscovery" and "APPDSC" both find ApplicationDiscovery.
                if (string.Equals(name, kvp.Value.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    customFormType = kvp.Value;
                    return true;
                }

                if (string.Equals(name, kvp.Value.Code, StringComparison.CurrentCultureIgnoreCase))
                {
                    customFormType = kvp.Value;
                    return true;
                }
            }

            // The out value is null whenever false is returned, so callers must test the result
            // before using it.
            customFormType = null;
            return false;
        }

        /// <summary>
        /// Get the CustomFormType object by an id.
        /// </summary>
        /// <param name="cfId">Id of the Custom Form Type. (e.g. ExtensionConnectorSettings.Id). </param>
        /// <param name="customFormType">CustomFormType object to return.</param>
        /// <returns>True if found the Custom Form Type with the given id. Output CustomFormType object when true.</returns>
        public static bool TryGetCustomFormType(int cfId, out CustomFormType customFormType)
        {
            // This scans CustomFormTypeDictionary rather than CustomFormIdTypeDictionary. A form
            // counts here only if it is keyed by name in that dictionary.
            foreach (KeyValuePair<string, CustomFormType> kvp in CustomFormTypeDictionary)
            {
                if (kvp.Value.Id == cfId)
                {
                    customFormType = kvp.Value;
                    return true;
                }
            }

            // Unknown ids, including 0 and negative numbers, leave the out value null and return
            // false.
            customFormType = null;
            return false;
        }

        /// <summary>
        /// Get the Id of the custom formId by name.
        /// </summary>
        /// <param name="module">Module type, used as the first string in the connector list.</param>
        /// <param name="name">Display name or internal name of the form.</param>
        /// <returns>customForm id.</returns>
        public static int? GetCustomFormId(ModuleType module, string name)
        {
            // Attempt to prefix the name with the module type.
            if (!TryCompleteFormName(module, name, out name))
            {
                // Null also comes back when the prefixed name is not a known form.
                // TryCompleteFormName throws NotImplementedException for modules it has no prefix
                // for, such as RalreLia or TestSignOffs, and that exception is not caught here.
                return null;
            }

            // TryCompleteFormName returns the form's exact registered Name. That Name is also the
            // dictionary key, so this case-sensitive lookup matches even when the caller's casing
            // differed. For example, (Applications, "discovery") becomes "ApplicationDiscovery"
            // and returns 10.
            CustomFormType customForm;
            if (!CustomFormTypeDictionary.TryGetValue(name, out customForm))
            {
                return null;
            }

            return customForm.Id;
        }

        /// <summary>
        /// Get the list of custom forms in a module type.
        /// </summary>
        /// <param name="moduleType">Module type</param>
        /// <returns>List of CustomFormTypes.</returns>
        public static List<CustomFormType> GetCustomFormsByModule(ModuleType moduleType)
        {
            List<CustomFormType> customForms = new List<CustomFormType>();

            // This matches on each form's own Module property. TestSignOffTab therefore appears
            // only for ModuleType.TestSignOffs, never for RalreLia. A new list is built on every
            // call, and it is empty when no form has the module.
            foreach (CustomFormType customForm in CustomFormTypeDictionary.Values)
            {
                if (customForm.Module == moduleType)
                {
                    customForms.Add(customForm);
                }
            }

            return customForms;
        }

        /// <summary>
        /// Get list of Custom Forms that extend the connector/service plan functionality.
        /// </summary>
        /// <param name="customFormDictionary">Customer Form Dictionary, CustomFormId to client connector list.</param>
        /// <returns>List of CustomFormPathToFieldToId used to extend the client connector dictionary.</returns>
        public static List<CustomFormPathToFieldToId> GetPathToNameToIdList(Dictionary<int, List<CustomClientSection>> customFormDictionary)
        {
            List<CustomFormPathToFieldToId> pathToNameToIdList = new List<CustomFormPathToFieldToId>();

            // Enumerating the keys and indexing the same dictionary inside the loop is allowed
            // only because nothing is added or removed during the loop. Ids with no registered
            // form are skipped silently. A null customFormDictionary throws at this line.
            foreach (int customFormId in customFormDictionary.Keys)
            {
                if (TryGetCustomFormType(customFormId, out CustomFormType customFormType))
                {
                    foreach(CustomClientSection customClientSection in customFormDictionary[customFormId])
                    {
                        // Sections without an internal name cannot form a path segment, so their
                        // fields are skipped entirely, even fields that have internal names.
                        if (string.IsNullOrWhiteSpace(customClientSection.InternalName))
                        {
                            continue;
                        }

                        foreach (CustomFieldClientConfig customFieldClientConfig in customClientSection.CustomFormFields)
                        {
                            // Fields without an internal name are left out, so the result can hold
                            // fewer entries than the configured fields.
                            if (string.IsNullOrWhiteSpace(customFieldClientConfig.InternalName))
                            {
                                continue;
                            }

                            // The path is Code\[Section]\[Field] with single backslashes. For
                            // example, code "APPCON", section "General" and field "Version" give
                            // APPCON\[General]\[Version]. The form's Code is used rather than its
                            // Name, and brackets are not escaped, so a name that contains "]"
                            // produces an ambiguous path.
                            pathToNameToIdList.Add(
                                new CustomFormPathToFieldToId()
                                {
                                    FieldId = customFieldClientConfig.FieldId,
                                    InternalName = customFieldClientConfig.InternalName,
                                    InternalPath = customFormType.Code + "\\" + "[" + customClientSection.InternalName + "]\\" + "[" + customFieldClientConfig.InternalName + "]"
                                });
                        }
                    }                    
                }
            }

            return pathToNameToIdList;
        }
        /// <summary>
        /// Get the Custom Form Type by name and module.
        /// </summary>
        /// <remarks>
        /// Extension forms are not connector form.
        /// </remarks>
        /// <param name="customFromId">Custom form id</param>
        /// <param name="moduleType">Module type.</param>
        /// <param name="customFormType">CustomFormType out value.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public static bool TryGetConnectorFormType(int customFromId, ModuleType moduleType, out CustomFormType customFormType)
        {
            // The out value starts as null so that every false return leaves it null.
            customFormType = null;

            // The selector is not a form id. In this switch, 1 selects the module's connector form
            // and 2 selects its service plan form. Every other value returns false.
            switch (customFromId)
            {

                // Custom Connector Form.
                case 1:
                    // TestSignOffs and any module not listed here fall to the default case and
                    // return false.
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            {
                                customFormType = ApplicationConnectors;
                                return true;
                            }
                        case ModuleType.UserMigrations:
                            {
                                customFormType = UserMigrationConnectors;
                                return true;
                            }
                        case ModuleType.Devices:
                            {
                                customFormType = DeviceMigrationConnectors;
                                return true;
                            }
                        case ModuleType.Mailboxes:
                            {
                                customFormType = MailboxConnectors;
                                return true;
                            }
                        case ModuleType.BespokeModule:
                            {
                                customFormType = BespokeConnectors;
                                return true;
                            }
                        case ModuleType.DeploymentUnits:
                            {
                                customFormType = DeploymentUnitConnectors;
                                return true;
                            }
                        case ModuleType.Defects:
                            {
                                customFormType = DefectConnectors;
                                return true;
                            }
                        case ModuleType.Tasks:
                            {
                                customFormType = TaskConnectors;
                                return true;
                            }
                        case ModuleType.Contacts:
                            {
                                customFormType = ContactConnectors;
                                return true;
                            }
                        case ModuleType.RalreLia:
                            {
                                customFormType = ExtensionConnectorSettings;
                                return true;
                            }
                        default:
                            {
                                return false;
                            }
                    }

                // Custom Service Plan Form.
                case 2:
                    // The service plan branch covers the same modules as the connector branch. The
                    // case order differs, but that does not affect the result.
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            {
                                customFormType = ApplicationServicePlans;
                                return true;
                            }
                        case ModuleType.UserMigrations:
                            {
                                customFormType = UserMigrationServicePlans;
                                return true;
                            }
                        case ModuleType.Devices:
                            {
                                customFormType = DeviceMigrationServicePlans;
                                return true;
                            }
                        case ModuleType.Mailboxes:
                            {
                                customFormType = MailboxServicePlans;
                                return true;
                            }
                        case ModuleType.BespokeModule:
                            {
                                customFormType = BespokeServicePlans;
                                return true;
                            }
                        case ModuleType.DeploymentUnits:
                            {
                                customFormType = DeploymentUnitServicePlans;
                                return true;
                            }
                        case ModuleType.Tasks:
                            {
                                customFormType = TaskServicePlans;
                                return true;
                            }
                        case ModuleType.Defects:
                            {
                                customFormType = DefectServicePlans;
                                return true;
                            }
                        case ModuleType.Contacts:
                            {
                                customFormType = ContactServicePlans;
                                return true;
                            }
                        case ModuleType.RalreLia:
                            {
                                customFormType = ExtensionServicingSettings;
                                return true;
                            }
                        default:
                            {
                                return false;
                            }
                    }

                default:
                    return false;
            }
        }

        /// <summary>
        /// List of form ids for connectors, used for a case when it is required to find which module the current form id is associated with.
        /// </summary>
        /// <returns>List of connector form id's</returns>
        public static List<int> GetClientConnectorFormIds()
        {
            // A new list is built on every call, so a caller may modify it without affecting other
            // callers. ExtensionConnectorSettings is not in the list, so only module-scoped
            // connector forms are covered.
            List<int> clientConnectorFormIds = new List<int>()
            {
                ApplicationConnectors.Id,
                UserMigrationConnectors.Id,
                DeviceMigrationConnectors.Id,
                MailboxConnectors.Id,
                BespokeConnectors.Id,
                DeploymentUnitConnectors.Id,
                DefectConnectors.Id,
                TaskConnectors.Id,
                ContactConnectors.Id,
            };

            return clientConnectorFormIds;
        }


        /// <summary>
        /// List of form ids for service plans, used for a case when it is required to find which module the current form id is associated with.
        /// </summary>
        /// <returns>List of servicePlan form id's</returns>
        public static List<int> GetClientServicePlanFormIds()
        {
            // A new list is built on every call. Its order follows the case order of the service
            // plan switch (Tasks before Defects), not the order of the connector id list.
            List<int> clientServicePlanFormIds = new List<int>()
            {
                ApplicationServicePlans.Id,
                UserMigrationServicePlans.Id,
                DeviceMigrationServicePlans.Id,
                MailboxServicePlans.Id,
                BespokeServicePlans.Id,
                DeploymentUnitServicePlans.Id,
                TaskServicePlans.Id,
                DefectServicePlans.Id,
                ContactServicePlans.Id,
            };

            return clientServicePlanFormIds;
        }

        /// <summary>
        /// Try to get a CustomForm box using a CustomFormType and a Module type.
        /// </summary>
        /// <param name="module">Type of Module to get the CustomForm for.</param>
        /// <param name="partialName">Partial form name. Proper name = Module CustomForm. i.e. Discovery = ApplicationDiscovery</param>
        /// <param name="properName">Full name of the form.</param>
        /// <returns>True if CustomForm exists, otherwise false.</returns>
        public static bool TryCompleteFormName(ModuleType module, string partialName, out string properName)
        {
            // On failure the out value is an empty string, not null.
            properName = "";

            // Allow CustomFormInternalName of TabXXX where XXX is Custom Tab 1/2. Rebuilding internal name for parsing purposes.
            if (partialName.StartsWith("tab", System.StringComparison.CurrentCultureIgnoreCase))
            {
                partialName = partialName.Substring(3);
            }

            // The prefix must match the start of each form's registered Name exactly. Note that
            // Devices uses "DeviceMigration", not "Device". Renaming a form without changing this
            // prefix breaks every lookup made by partial name.
            switch (module)
            {
                case ModuleType.Applications:
                    partialName = "Application" + partialName;
                    break;
                case ModuleType.UserMigrations:
                    partialName = "UserMigration" + partialName;
                    break;
                case ModuleType.Devices:
                    partialName = "DeviceMigration" + partialName;
                    break;
                case ModuleType.Mailboxes:
                    partialName = "Mailbox" + partialName;
                    break;
                case ModuleType.BespokeModule:
                    partialName = "Bespoke" + partialName;
                    break;
                case ModuleType.DeploymentUnits:
                    partialName = "DeploymentUnit" + partialName;
                    break;
                case ModuleType.Defects:
                    partialName = "Defect" + partialName;
                    break;
                case ModuleType.Tasks:
                    partialName = "Task" + partialName;
                    break;
                case ModuleType.Contacts:
                    partialName = "Contact" + partialName;
                    break;
                default:
                    // This method throws rather than returning false for unmapped modules,
                    // including RalreLia, TestSignOffs and Invalid. Callers that expect a simple
                    // boolean result must avoid these modules or catch the exception.
                    throw new NotImplementedException(string.Format("Custom Forms for Module {0} is not implemented", module));
            }

            // The lookup also matches Codes, but prefixing a Code (for example
            // "ApplicationAPPDSC") does not produce a valid key. In practice, only name suffixes
            // resolve here.
            if (TryGetCustomFormType(partialName, out CustomFormType _customFormType) == true)
            {
                // The registered Name is returned rather than the caller's text, so the result can
                // be used directly as a case-sensitive key into CustomFormTypeDictionary.
                properName = _customFormType.Name;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get all forms for a module
        /// </summary>
        /// <param name="moduleType">Type of Module</param>
        /// <returns>List of CustomForms</returns>
        public static Dictionary<string, CustomFormType> GetCustomFormTypeDictionary(ModuleType moduleType)
        {
            // A new dictionary is built per call, so callers may modify it freely. Add throws
            // ArgumentException on a duplicate key, so every Name listed under one case must be
            // unique.
            Dictionary<string, CustomFormType> result = new Dictionary<string, CustomFormType>();

            switch (moduleType)
            {
                // TestSignOffTab is listed under RalreLia here, even though its own Module is
                // TestSignOffs. This result therefore differs from GetCustomFormsByModule for both
                // modules.
                case ModuleType.RalreLia:
                    result.Add(ExtensionConnectorSettings.Name, ExtensionConnectorSettings);
                    result.Add(ExtensionServicingSettings.Name, ExtensionServicingSettings);
                    result.Add(ExtensionPluginSettings.Name, ExtensionPluginSettings);
                    result.Add(ExtensionCustomSettings.Name, ExtensionCustomSettings);
                    result.Add(TestSignOffTab.Name, TestSignOffTab);
                    break;

                case ModuleType.Applications:
                    result.Add(ApplicationDiscovery.Name, ApplicationDiscovery);
                    result.Add(ApplicationCustomTab1.Name, ApplicationCustomTab1);
                    result.Add(ApplicationCustomTab2.Name, ApplicationCustomTab2);
                    result.Add(ApplicationConnectors.Name, ApplicationConnectors);
                    result.Add(ApplicationServicePlans.Name, ApplicationServicePlans);
                    result.Add(ApplicationHiddenTab.Name, ApplicationHiddenTab);
                    break;
                case ModuleType.UserMigrations:
                    result.Add(UserMigrationDiscovery.Name, UserMigrationDiscovery);
                    result.Add(UserMigrationCustomTab1.Name, UserMigrationCustomTab1);
                    result.Add(UserMigrationCustomTab2.Name, UserMigrationCustomTab2);
                    result.Add(UserMigrationConnectors.Name, UserMigrationConnectors);
                    result.Add(UserMigrationServicePlans.Name, UserMigrationServicePlans);
                    result.Add(UserMigrationHiddenTab.Name, UserMigrationHiddenTab);
                    break;
                case ModuleType.Devices:
                    result.Add(DeviceMigrationDiscovery.Name, DeviceMigrationDiscovery);
                    result.Add(DeviceMigrationCustomTab1.Name, DeviceMigrationCustomTab1);
                    result.Add(DeviceMigrationCustomTab2.Name, DeviceMigrationCustomTab2);
                    result.Add(DeviceMigrationConnectors.Name, DeviceMigrationConnectors);
                    result.Add(DeviceMigrationServicePlans.Name, DeviceMigrationServicePlans);
                    result.Add(DeviceMigrationHiddenTab.Name, DeviceMigrationHiddenTab);
                    break;
                case ModuleType.Mailboxes:
                    result.Add(MailboxDiscovery.Name, MailboxDiscovery);
                    result.Add(MailboxCustomTab1.Name, MailboxCustomTab1);
                    result.Add(MailboxCustomTab2.Name, MailboxCustomTab2);
                    result.Add(MailboxConnectors.Name, MailboxConnectors);
                    result.Add(MailboxServicePlans.Name, MailboxServicePlans);
                    result.Add(MailboxHiddenTab.Name, MailboxHiddenTab);
                    break;
                case ModuleType.BespokeModule:
                    result.Add(BespokeDiscovery.Name, BespokeDiscovery);
                    result.Add(BespokeCustomTab1.Name, BespokeCustomTab1);
                    result.Add(BespokeCustomTab2.Name, BespokeCustomTab2);
                    result.Add(BespokeConnectors.Name, BespokeConnectors);
                    result.Add(BespokeServicePlans.Name, BespokeServicePlans);
                    result.Add(BespokeHiddenTab.Name, BespokeHiddenTab);
                    break;
                case ModuleType.DeploymentUnits:
                    result.Add(DeploymentUnitDiscovery.Name, DeploymentUnitDiscovery);
                    result.Add(DeploymentUnitCustomTab1.Name, DeploymentUnitCustomTab1);
                    result.Add(DeploymentUnitCustomTab2.Name, DeploymentUnitCustomTab2);
                    result.Add(DeploymentUnitConnectors.Name, DeploymentUnitConnectors);
                    result.Add(DeploymentUnitServicePlans.Name, DeploymentUnitServicePlans);
                    result.Add(DeploymentUnitHiddenTab.Name, DeploymentUnitHiddenTab);
                    break;
                case ModuleType.Defects:
                    result.Add(DefectDiscovery.Name, DefectDiscovery);
                    result.Add(DefectCustomTab1.Name, DefectCustomTab1);
                    result.Add(DefectCustomTab2.Name, DefectCustomTab2);
                    result.Add(DefectHiddenTab.Name, DefectHiddenTab);
                    result.Add(DefectServicePlans.Name, DefectServicePlans);
                    result.Add(DefectConnectors.Name, DefectConnectors);
                    break;
                // Tasks and Contacts have only Discovery, ServicePlans and Connectors forms, with
                // no custom or hidden tabs.
                case ModuleType.Tasks:
                    result.Add(TaskDiscovery.Name, TaskDiscovery);
                    result.Add(TaskServicePlans.Name, TaskServicePlans);
                    result.Add(TaskConnectors.Name, TaskConnectors);
                    break;
                case ModuleType.Contacts:
                    result.Add(ContactDiscovery.Name, ContactDiscovery);
                    result.Add(ContactServicePlans.Name, ContactServicePlans);
                    result.Add(ContactConnectors.Name, ContactConnectors);
                    break;
                default:
                    // Modules with no case, such as TestSignOffs, get an empty dictionary rather
                    // than an exception.
                    break;
            }

            return result;
        }

        /// <summary>
        /// Get the Custom Form Id associated with the module and internal form identifier.
        /// </summary>
        /// <param name="moduleType">Module type.</param>
        /// <param name="baseType">Internal form identifier.</param>
        /// <param name="customFormId">Out CustomFormId, CustomFormEnum.Invalid if not found.</param>
        /// <returns>True when functional CustomFormId is returned.</returns>
        public static bool TryGetCustomFormIdByModuleAndBaseType(ModuleType moduleType, CustomFromBaseTypes baseType, out CustomFormEnum customFormId)
        {
            // CustomFormEnum.Invalid is the not-found marker. The return value is derived from it,
            // so no valid mapping may ever produce Invalid.
            customFormId = CustomFormEnum.Invalid;

            switch (baseType)
            {
                case CustomFromBaseTypes.Discovery:
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            customFormId = CustomFormEnum.ApplicationDiscovery;
                            break;
                        case ModuleType.UserMigrations:
                            customFormId = CustomFormEnum.UserMigrationDiscovery;
                            break;
                        case ModuleType.Devices:
                            customFormId = CustomFormEnum.DeviceMigrationDiscovery;
                            break;
                        case ModuleType.Mailboxes:
                            customFormId = CustomFormEnum.MailboxDiscovery;
                            break;
                        case ModuleType.BespokeModule:
                            customFormId = CustomFormEnum.BespokeDiscovery;
                            break;
                        case ModuleType.DeploymentUnits:
                            customFormId = CustomFormEnum.DeploymentUnitDiscovery;
                            break;
                        case ModuleType.Defects:
                            customFormId = CustomFormEnum.DefectDiscovery;
                            break;
                        case ModuleType.Tasks:
                            customFormId = CustomFormEnum.TaskDiscovery;
                            break;
                        case ModuleType.Contacts:
                            customFormId = CustomFormEnum.ContactDiscovery;
                            break;
                        default:
                            break;
                    }
                    break;
                // Tasks and Contacts have no CustomTab1 form. They fall to the default case, leave
                // Invalid in place, and return false. The same is true for CustomTab2 and
                // HiddenTab.
                case CustomFromBaseTypes.CustomTab1:
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            customFormId = CustomFormEnum.ApplicationCustomTab1;
                            break;
                        case ModuleType.UserMigrations:
                            customFormId = CustomFormEnum.UserMigrationCustomTab1;
                            break;
                        case ModuleType.Devices:
                            customFormId = CustomFormEnum.DeviceMigrationCustomTab1;
                            break;
                        case ModuleType.Mailboxes:
                            customFormId = CustomFormEnum.MailboxCustomTab1;
                            break;
                        case ModuleType.BespokeModule:
                            customFormId = CustomFormEnum.BespokeCustomTab1;
                            break;
                        case ModuleType.DeploymentUnits:
                            customFormId = CustomFormEnum.DeploymentUnitCustomTab1;
                            break;
                        case ModuleType.Defects:
                            customFormId = CustomFormEnum.DefectCustomTab1;
                            break;
                        default:
                            break;
                    }
                    break;
                case CustomFromBaseTypes.CustomTab2:
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            customFormId = CustomFormEnum.ApplicationCustomTab2;
                            break;
                        case ModuleType.UserMigrations:
                            customFormId = CustomFormEnum.UserMigrationCustomTab2;
                            break;
                        case ModuleType.Devices:
                            customFormId = CustomFormEnum.DeviceMigrationCustomTab2;
                            break;
                        case ModuleType.Mailboxes:
                            customFormId = CustomFormEnum.MailboxCustomTab2;
                            break;
                        case ModuleType.BespokeModule:
                            customFormId = CustomFormEnum.BespokeCustomTab2;
                            break;
                        case ModuleType.DeploymentUnits:
                            customFormId = CustomFormEnum.DeploymentUnitCustomTab2;
                            break;
                        case ModuleType.Defects:
                            customFormId = CustomFormEnum.DefectCustomTab2;
                            break;
                        default:
                            break;
                    }
                    break;
                case CustomFromBaseTypes.HiddenTab:
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            customFormId = CustomFormEnum.ApplicationHiddenTab;
                            break;
                        case ModuleType.UserMigrations:
                            customFormId = CustomFormEnum.UserMigrationHiddenTab;
                            break;
                        case ModuleType.Devices:
                            customFormId = CustomFormEnum.DeviceMigrationHiddenTab;
                            break;
                        case ModuleType.Mailboxes:
                            customFormId = CustomFormEnum.MailboxHiddenTab;
                            break;
                        case ModuleType.BespokeModule:
                            customFormId = CustomFormEnum.BespokeHiddenTab;
                            break;
                        case ModuleType.DeploymentUnits:
                            customFormId = CustomFormEnum.DeploymentUnitHiddenTab;
                            break;
                        case ModuleType.Defects:
                            customFormId = CustomFormEnum.DefectHiddenTab;
                            break;
                        default:
                            break;
                    }

                    break;
                case CustomFromBaseTypes.ServicePlans:
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            customFormId = CustomFormEnum.ApplicationServicePlans;
                            break;
                        case ModuleType.UserMigrations:
                            customFormId = CustomFormEnum.UserMigrationServicePlans;
                            break;
                        case ModuleType.Devices:
                            customFormId = CustomFormEnum.DeviceMigrationServicePlans;
                            break;
                        case ModuleType.Mailboxes:
                            customFormId = CustomFormEnum.MailboxServicePlans;
                            break;
                        case ModuleType.BespokeModule:
                            customFormId = CustomFormEnum.BespokeServicePlans;
                            break;
                        case ModuleType.DeploymentUnits:
                            customFormId = CustomFormEnum.DeploymentUnitServicePlans;
                            break;
                        case ModuleType.Tasks:
                            customFormId = CustomFormEnum.TaskServicePlans;
                            break;
                        case ModuleType.Defects:
                            customFormId = CustomFormEnum.DefectServicePlans;
                            break;
                        case ModuleType.Contacts:
                            customFormId = CustomFormEnum.ContactServicePlans;
                            break;
                        default:
                            break;
                    }
                    break;
                case CustomFromBaseTypes.Connectors:
                    switch (moduleType)
                    {
                        case ModuleType.Applications:
                            customFormId = CustomFormEnum.ApplicationConnectors;
                            break;
                        case ModuleType.UserMigrations:
                            customFormId = CustomFormEnum.UserMigrationConnectors;
                            break;
                        case ModuleType.Devices:
                            customFormId = CustomFormEnum.DeviceMigrationConnectors;
                            break;
                        case ModuleType.Mailboxes:
                            customFormId = CustomFormEnum.MailboxConnectors;
                            break;
                        case ModuleType.BespokeModule:
                            customFormId = CustomFormEnum.BespokeConnectors;
                            break;
                        case ModuleType.DeploymentUnits:
                            customFormId = CustomFormEnum.DeploymentUnitConnectors;
                            break;
                        case ModuleType.Defects:
                            customFormId = CustomFormEnum.DefectConnectors;
                            break;
                        case ModuleType.Tasks:
                            customFormId = CustomFormEnum.TaskConnectors;
                            break;
                        case ModuleType.Contacts:
                            customFormId = CustomFormEnum.ContactConnectors;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            // True exactly when some case assigned a form id, that is, when the base type is known
            // and the module has that form.
            return customFormId != CustomFormEnum.Invalid;
        }

        /// <summary>
        /// Get the ModuleType using the CustomFormId.
        /// </summary>
        /// <param name="customFromId">Custom Form ID</param>
        /// <returns>ModuleType</returns>
        public static ModuleType GetModuleType(int customFromId)
        {
            // The int is cast to the enum without any check. Values with no matching case,
            // including ones not defined in the enum, return ModuleType.Invalid rather than
            // throwing.
            switch ((CustomFormEnum)customFromId)
            {
                // Extension
                case CustomFormEnum.ExtensionConnectorSettings:
                case CustomFormEnum.ExtensionServicingSettings:
                case CustomFormEnum.ExtensionPluginSettings:
                case CustomFormEnum.ExtensionCustomSettings:
                    return ModuleType.RalreLia;

                // Applications
                case CustomFormEnum.ApplicationDiscovery:
                case CustomFormEnum.ApplicationCustomTab1:
                case CustomFormEnum.ApplicationCustomTab2:
                case CustomFormEnum.ApplicationConnectors:
                case CustomFormEnum.ApplicationServicePlans:
                case CustomFormEnum.ApplicationHiddenTab:
                    return ModuleType.Applications;
                // UserMigration
                case CustomFormEnum.UserMigrationDiscovery:
                case CustomFormEnum.UserMigrationCustomTab1:
                case CustomFormEnum.UserMigrationCustomTab2:
                case CustomFormEnum.UserMigrationConnectors:
                case CustomFormEnum.UserMigrationServicePlans:
                case CustomFormEnum.UserMigrationHiddenTab:
                    return ModuleType.UserMigrations;
                // DeviceMigration
                case CustomFormEnum.DeviceMigrationDiscovery:
                case CustomFormEnum.DeviceMigrationCustomTab1:
                case CustomFormEnum.DeviceMigrationCustomTab2:
                case CustomFormEnum.DeviceMigrationConnectors:
                case CustomFormEnum.DeviceMigrationServicePlans:
                case CustomFormEnum.DeviceMigrationHiddenTab:
                    return ModuleType.Devices;
                // Mailbox
                case CustomFormEnum.MailboxDiscovery:
                case CustomFormEnum.MailboxCustomTab1:
                case CustomFormEnum.MailboxCustomTab2:
                case CustomFormEnum.MailboxConnectors:
                case CustomFormEnum.MailboxServicePlans:
                case CustomFormEnum.MailboxHiddenTab:
                    return ModuleType.Mailboxes;
                // Bespoke
                case CustomFormEnum.BespokeDiscovery:
                case CustomFormEnum.BespokeCustomTab1:
                case CustomFormEnum.BespokeCustomTab2:
                case CustomFormEnum.BespokeConnectors:
                case CustomFormEnum.BespokeServicePlans:
                case CustomFormEnum.BespokeHiddenTab:
                    return ModuleType.BespokeModule;
                // DeploymentUnit
                case CustomFormEnum.DeploymentUnitDiscovery:
                case CustomFormEnum.DeploymentUnitCustomTab1:
                case CustomFormEnum.DeploymentUnitCustomTab2:
                case CustomFormEnum.DeploymentUnitConnectors:
                case CustomFormEnum.DeploymentUnitServicePlans:
                case CustomFormEnum.DeploymentUnitHiddenTab:
                    return ModuleType.DeploymentUnits;
                //Defect
                case CustomFormEnum.DefectConnectors:
                case CustomFormEnum.DefectServicePlans:
                case CustomFormEnum.DefectDiscovery:
                case CustomFormEnum.DefectCustomTab1:
                case CustomFormEnum.DefectCustomTab2:
                case CustomFormEnum.DefectHiddenTab:
                    return ModuleType.Defects;
                //Task
                case CustomFormEnum.TaskServicePlans:
                case CustomFormEnum.TaskDiscovery:
                case CustomFormEnum.TaskConnectors:
                    return ModuleType.Tasks;
                //Contact
                case CustomFormEnum.ContactDiscovery:
                case CustomFormEnum.ContactServicePlans:
                case CustomFormEnum.ContactConnectors:
                    return ModuleType.Contacts;
                // TestingSignOff
                case CustomFormEnum.TestSignOffTab:
                    // TestSignOffTab maps to TestSignOffs, matching its Module property, although
                    // GetCustomFormTypeDictionary lists it under RalreLia.
                    return ModuleType.TestSignOffs;
                default:
                    // error
                    return ModuleType.Invalid;
            }
        }

        /// <summary>
        /// Getter for the Custom form list.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, CustomFormType> GetCustomFormTypeDictionary()
        {
            // This returns the shared static instance, not a copy. Any change a caller makes is
            // seen by every lookup in this class, and Dictionary is not safe for concurrent
            // writes. The instance is built from the static form fields, which are initialised in
            // declaration order. Both lookup dictionaries must stay declared after every form
            // field; otherwise they would be built from fields that are still null.
            return CustomFormTypeDictionary;
        }

        /////////////////////////////
        /// Application Extensions
        /////////////////////////////

        /// <summary>
        /// General Connector Settings associated with the application
        /// </summary>
        public static readonly CustomFormType ExtensionConnectorSettings = new CustomFormType(1, "ExtensionConnectorSettings", "EXTCON", "Connector", ModuleType.RalreLia, "ConnectorSettings");


        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType ExtensionServicingSettings = new CustomFormType(2, "ExtensionServicingSettings", "EXTSRV", "Servicing", ModuleType.RalreLia, "ServicingSettings");

        /// <summary>
        /// General Plugin Settings associated with the application
        /// </summary>
        public static readonly CustomFormType ExtensionPluginSettings = new CustomFormType(3, "ExtensionPluginSettings", "EXTPLG", "Plugins", ModuleType.RalreLia, "PluginSettings");

        /// <summary>
        /// Custom Settings associated with the application
        /// </summary>
        public static readonly CustomFormType ExtensionCustomSettings = new CustomFormType(4, "ExtensionCustomSettings", "EXTCUS", "Custom Settings", ModuleType.RalreLia, "CustomSettings");

        /////////////////////////////
        /// Application Forms
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each migration type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType ApplicationDiscovery = new CustomFormType(10, "ApplicationDiscovery", "APPDSC", "Discovery", ModuleType.Applications, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the application
        /// </summary>
        public static readonly CustomFormType ApplicationCustomTab1 = new CustomFormType(11, "ApplicationCustomTab1", "APPCT1", "Custom Tab 1", ModuleType.Applications, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the application
        /// </summary>
        public static readonly CustomFormType ApplicationCustomTab2 = new CustomFormType(12, "ApplicationCustomTab2", "APPCT2", "Custom Tab 2", ModuleType.Applications, "CustomTab2");

        /// <summary>
        /// Connector settings associated with the application
        /// </summary>
        public static readonly CustomFormType ApplicationConnectors = new CustomFormType(13, "ApplicationConnectors", "APPCON", "Inventory", ModuleType.Applications, "Connectors");

        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType ApplicationServicePlans = new CustomFormType(14, "ApplicationServicePlans", "APPSP", "Service Plans", ModuleType.Applications, "ServicePlans");

        /// <summary>
        /// Custom tab associated with the application
        /// </summary>
        public static readonly CustomFormType ApplicationHiddenTab = new CustomFormType(15, "ApplicationHiddenTab", "APPHT", "Hidden Tab", ModuleType.Applications, "HiddenTab");

        /////////////////////////////
        /// User Migration Forms
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each migration type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType UserMigrationDiscovery = new CustomFormType(20, "UserMigrationDiscovery", "UMDSC", "Discovery", ModuleType.UserMigrations, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType UserMigrationCustomTab1 = new CustomFormType(21, "UserMigrationCustomTab1", "UMCT1", "Custom Tab 1", ModuleType.UserMigrations, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType UserMigrationCustomTab2 = new CustomFormType(22, "UserMigrationCustomTab2", "UMCT2", "Custom Tab 2", ModuleType.UserMigrations, "CustomTab2");

        /// <summary>
        /// Connector settings associated with the application servicing
        /// </summary>
        public static readonly CustomFormType UserMigrationConnectors = new CustomFormType(23, "UserMigrationConnectors", "UMCON", "AD Info", ModuleType.UserMigrations, "Connectors");

        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType UserMigrationServicePlans = new CustomFormType(24, "UserMigrationServicePlans", "UMSP", "Service Plans", ModuleType.UserMigrations, "ServicePlans");

        /// <summary>
        /// Custom tab associated with the application servicing
        /// </summary>
        public static readonly CustomFormType UserMigrationHiddenTab = new CustomFormType(25, "UserMigrationHiddenTab", "UMHT", "Hidden Tab", ModuleType.UserMigrations, "HiddenTab");

        /////////////////////////////
        /// Device Migration Forms
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each migration type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType DeviceMigrationDiscovery = new CustomFormType(30, "DeviceMigrationDiscovery", "DMDSC", "Discovery", ModuleType.Devices, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeviceMigrationCustomTab1 = new CustomFormType(31, "DeviceMigrationCustomTab1", "DMCT1", "Custom Tab 1", ModuleType.Devices, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeviceMigrationCustomTab2 = new CustomFormType(32, "DeviceMigrationCustomTab2", "DMCT2", "Custom Tab 2", ModuleType.Devices, "CustomTab2");

        /// <summary>
        /// Connector settings associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeviceMigrationConnectors = new CustomFormType(33, "DeviceMigrationConnectors", "DMCON", "Inventory", ModuleType.Devices, "Connectors");

        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType DeviceMigrationServicePlans = new CustomFormType(34, "DeviceMigrationServicePlans", "DMSP", "Service Plans", ModuleType.Devices, "ServicePlans");

        /// <summary>
        /// Custom tab associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeviceMigrationHiddenTab = new CustomFormType(35, "DeviceMigrationHiddenTab", "DMHT", "Hidden Tab", ModuleType.Devices, "HiddenTab");

        /////////////////////////////
        /// Mailbox Forms
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each migration type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType MailboxDiscovery = new CustomFormType(40, "MailboxDiscovery", "MBDSC", "Discovery", ModuleType.Mailboxes, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType MailboxCustomTab1 = new CustomFormType(41, "MailboxCustomTab1", "MBCT1", "Custom Tab 1", ModuleType.Mailboxes, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType MailboxCustomTab2 = new CustomFormType(42, "MailboxCustomTab2", "MBCT2", "Custom Tab 2", ModuleType.Mailboxes, "CustomTab2");

        /// <summary>
        /// Connector settings associated with the application servicing
        /// </summary>
        public static readonly CustomFormType MailboxConnectors = new CustomFormType(43, "MailboxConnectors", "MBCON", "Inventory", ModuleType.Mailboxes, "Connectors");

        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType MailboxServicePlans = new CustomFormType(44, "MailboxServicePlans", "MBSP", "Service Plans", ModuleType.Mailboxes, "ServicePlans");

        /// <summary>
        /// Custom tab associated with the application servicing
        /// </summary>
        public static readonly CustomFormType MailboxHiddenTab = new CustomFormType(45, "MailboxHiddenTab", "MBHT", "Hidden Tab", ModuleType.Mailboxes, "HiddenTab");

        /////////////////////////////
        /// Bespoke Forms
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each migration type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType BespokeDiscovery = new CustomFormType(50, "BespokeDiscovery", "BKDSC", "Discovery", ModuleType.BespokeModule, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType BespokeCustomTab1 = new CustomFormType(51, "BespokeCustomTab1", "BKCT1", "Custom Tab 1", ModuleType.BespokeModule, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType BespokeCustomTab2 = new CustomFormType(52, "BespokeCustomTab2", "BKCT2", "Custom Tab 2", ModuleType.BespokeModule, "CustomTab2");

        /// <summary>
        /// Connector settings associated with the application servicing
        /// </summary>
        public static readonly CustomFormType BespokeConnectors = new CustomFormType(53, "BespokeConnectors", "BKCON", "Inventory", ModuleType.BespokeModule, "Connectors");

        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType BespokeServicePlans = new CustomFormType(54, "BespokeServicePlans", "BKSP", "Service Plans", ModuleType.BespokeModule, "ServicePlans");

        /// <summary>
        /// Custom tab associated with the application servicing
        /// </summary>
        public static readonly CustomFormType BespokeHiddenTab = new CustomFormType(55, "BespokeHiddenTab", "BKHT", "Hidden Tab", ModuleType.BespokeModule, "HiddenTab");

        /////////////////////////////
        /// Deployment Unit Forms
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each migration type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType DeploymentUnitDiscovery = new CustomFormType(60, "DeploymentUnitDiscovery", "DUDSC", "Discovery", ModuleType.DeploymentUnits, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeploymentUnitCustomTab1 = new CustomFormType(61, "DeploymentUnitCustomTab1", "DUCT1", "Custom Tab 1", ModuleType.DeploymentUnits, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeploymentUnitCustomTab2 = new CustomFormType(62, "DeploymentUnitCustomTab2", "DUCT2", "Custom Tab 2", ModuleType.DeploymentUnits, "CustomTab2");

        /// <summary>
        /// Connector settings associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeploymentUnitConnectors = new CustomFormType(63, "DeploymentUnitConnectors", "DUCON", "Inventory", ModuleType.DeploymentUnits, "Connectors");

        /// <summary>
        /// General Servicing Settings associated with the application
        /// </summary>
        public static readonly CustomFormType DeploymentUnitServicePlans = new CustomFormType(64, "DeploymentUnitServicePlans", "DUSP", "Service Plans", ModuleType.DeploymentUnits, "ServicePlans");

        /// <summary>
        /// Custom tab associated with the application servicing
        /// </summary>
        public static readonly CustomFormType DeploymentUnitHiddenTab = new CustomFormType(65, "DeploymentUnitHiddenTab", "DUHT", "Hidden Tab", ModuleType.DeploymentUnits, "HiddenTab");

        /////////////////////////////
        /// TestSignOff
        /////////////////////////////
        /// <summary>
        /// Connector settings associated with Test Sign Off
        /// </summary>
        public static readonly CustomFormType TestSignOffTab = new CustomFormType(80, "TestSignOffTab", "TEST", "Test Sign-Off Tab", ModuleType.TestSignOffs, "TestSignOffTab");

        /////////////////////////////
        /// Defects
        /////////////////////////////

        /// <summary>
        /// Defect Service Plans
        /// </summary>
        public static readonly CustomFormType DefectServicePlans = new CustomFormType(74, "DefectServicePlans", "DFSP", "Service Plans", ModuleType.Defects, "ServicePlans");

        /// <summary>
        /// Connector settings associated with the defect 
        /// </summary>
        public static readonly CustomFormType DefectConnectors = new CustomFormType(75, "DefectConnectors", "DFCON", "Connector", ModuleType.Defects, "Connectors");

        /// <summary>
        /// Default scanner settings for each Defect type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType DefectDiscovery = new CustomFormType(76, "DefectDiscovery", "DFDSC", "Discovery", ModuleType.Defects, "Discovery");

        /// <summary>
        /// Custom tab 1 associated with the Defect
        /// </summary>
        public static readonly CustomFormType DefectCustomTab1 = new CustomFormType(77, "DefectCustomTab1", "DFCT1", "Custom Tab 1", ModuleType.Defects, "CustomTab1");

        /// <summary>
        /// Custom tab 2 associated with the Defect
        /// </summary>
        public static readonly CustomFormType DefectCustomTab2 = new CustomFormType(78, "DefectCustomTab2", "DFCT2", "Custom Tab 2", ModuleType.Defects, "CustomTab2");
        
        /// <summary>
        /// Hidden tab associated with the Defect
        /// </summary>
        public static readonly CustomFormType DefectHiddenTab = new CustomFormType(79, "DefectHiddenTab", "DFHT", "Hidden Tab", ModuleType.Defects, "HiddenTab");


        /////////////////////////////
        /// Tasks
        /////////////////////////////

        /// <summary>
        /// Task Service Plans
        /// </summary>
        public static readonly CustomFormType TaskServicePlans = new CustomFormType(84, "TaskServicePlans", "TKSP", "Service Plans", ModuleType.Tasks, "ServicePlans");

        /// <summary>
        /// Default scanner settings for each Task type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType TaskDiscovery = new CustomFormType(85, "TaskDiscovery", "TKDSC", "Discovery", ModuleType.Tasks, "Discovery");

        /// <summary>
        /// Connector settings associated with the Task 
        /// </summary>
        public static readonly CustomFormType TaskConnectors = new CustomFormType(86, "TaskConnectors", "TKCON", "Connector", ModuleType.Tasks, "Connectors");

        /////////////////////////////
        /// Contacts
        /////////////////////////////

        /// <summary>
        /// Default scanner settings for each Contact type. E.G. custom registry,ADMX settings
        /// </summary>
        public static readonly CustomFormType ContactDiscovery = new CustomFormType(90, "ContactDiscovery", "CTDSC", "Discovery", ModuleType.Contacts, "Discovery");

        /// <summary>
        /// Contact Service Plans
        /// </summary>
        public static readonly CustomFormType ContactServicePlans = new CustomFormType(91, "ContactServicePlans", "CTSP", "Service Plans", ModuleType.Contacts, "ServicePlans");

        /// <summary>
        /// Connector settings associated with the Contact 
        /// </summary>
        public static readonly CustomFormType ContactConnectors = new CustomFormType(92, "ContactConnectors", "CTCON", "Connector", ModuleType.Contacts, "Connectors");

        /// <summary>
        /// CustomFormType by Id.
        /// </summary>
        public static Dictionary<int, CustomFormType> CustomFormIdTypeDictionary = new Dictionary<int, CustomFormType>
        {
            { ExtensionConnectorSettings.Id, ExtensionConnectorSettings },
            { ExtensionServicingSettings.Id, ExtensionServicingSettings },
            { ExtensionPluginSettings.Id, ExtensionPluginSettings },
            { ExtensionCustomSettings.Id, ExtensionCustomSettings },

            { ApplicationDiscovery.Id, ApplicationDiscovery },
            { ApplicationCustomTab1.Id, ApplicationCustomTab1 },
            { ApplicationCustomTab2.Id, ApplicationCustomTab2 },
            { ApplicationConnectors.Id, ApplicationConnectors },
            { ApplicationServicePlans.Id, ApplicationServicePlans },
            { ApplicationHiddenTab.Id, ApplicationHiddenTab },

            { UserMigrationDiscovery.Id, UserMigrationDiscovery },
            { UserMigrationCustomTab1.Id, UserMigrationCustomTab1 },
            { UserMigrationCustomTab2.Id, UserMigrationCustomTab2 },
            { UserMigrationConnectors.Id, UserMigrationConnectors },
            { UserMigrationServicePlans.Id, UserMigrationServicePlans },
            { UserMigrationHiddenTab.Id, UserMigrationHiddenTab },

            { DeviceMigrationDiscovery.Id, DeviceMigrationDiscovery },
            { DeviceMigrationCustomTab1.Id, DeviceMigrationCustomTab1 },
            { DeviceMigrationCustomTab2.Id, DeviceMigrationCustomTab2 },
            { DeviceMigrationConnectors.Id, DeviceMigrationConnectors },
            { DeviceMigrationServicePlans.Id, DeviceMigrationServicePlans },
            { DeviceMigrationHiddenTab.Id, DeviceMigrationHiddenTab },

            { MailboxDiscovery.Id, MailboxDiscovery },
            { MailboxCustomTab1.Id, MailboxCustomTab1 },
            { MailboxCustomTab2.Id, MailboxCustomTab2 },
            { MailboxConnectors.Id, MailboxConnectors },
            { MailboxServicePlans.Id, MailboxServicePlans },
            { MailboxHiddenTab.Id, MailboxHiddenTab },

            { BespokeDiscovery.Id, BespokeDiscovery },
            { BespokeCustomTab1.Id, BespokeCustomTab1 },
            { BespokeCustomTab2.Id, BespokeCustomTab2 },
            { BespokeConnectors.Id, BespokeConnectors },
            { BespokeServicePlans.Id, BespokeServicePlans },
            { BespokeHiddenTab.Id, BespokeHiddenTab },

            { DeploymentUnitDiscovery.Id, DeploymentUnitDiscovery },
            { DeploymentUnitCustomTab1.Id, DeploymentUnitCustomTab1 },
            { DeploymentUnitCustomTab2.Id, DeploymentUnitCustomTab2 },
            { DeploymentUnitConnectors.Id, DeploymentUnitConnectors },
            { DeploymentUnitServicePlans.Id, DeploymentUnitServicePlans },
            { DeploymentUnitHiddenTab.Id, DeploymentUnitHiddenTab },

            { DefectDiscovery.Id, DefectDiscovery },
            { DefectCustomTab1.Id, DefectCustomTab1 },
            { DefectCustomTab2.Id, DefectCustomTab2 },
            { DefectHiddenTab.Id, DefectHiddenTab },
            { DefectServicePlans.Id, DefectServicePlans },
            { DefectConnectors.Id, DefectConnectors },

            { TaskDiscovery.Id, TaskDiscovery },
            { TaskServicePlans.Id, TaskServicePlans },
            { TaskConnectors.Id, TaskConnectors },

            { ContactDiscovery.Id, ContactDiscovery },
            { ContactServicePlans.Id, ContactServicePlans },
            { ContactConnectors.Id, ContactConnectors },

            { TestSignOffTab.Id, TestSignOffTab }
        };

        /// <summary>
        /// CustomFormType by Name.
        /// </summary>
        public static Dictionary<string, CustomFormType> CustomFormTypeDictionary = new Dictionary<string, CustomFormType>
        {
            { ExtensionConnectorSettings.Name, ExtensionConnectorSettings },
            { ExtensionServicingSettings.Name, ExtensionServicingSettings },
            { ExtensionPluginSettings.Name, ExtensionPluginSettings },
            { ExtensionCustomSettings.Name, ExtensionCustomSettings },

            { ApplicationDiscovery.Name, ApplicationDiscovery },
            { ApplicationCustomTab1.Name, ApplicationCustomTab1 },
            { ApplicationCustomTab2.Name, ApplicationCustomTab2 },
            { ApplicationConnectors.Name, ApplicationConnectors },
            { ApplicationServicePlans.Name, ApplicationServicePlans },
            { ApplicationHiddenTab.Name, ApplicationHiddenTab },

            { UserMigrationDiscovery.Name, UserMigrationDiscovery },
            { UserMigrationCustomTab1.Name, UserMigrationCustomTab1 },
            { UserMigrationCustomTab2.Name, UserMigrationCustomTab2 },
            { UserMigrationConnectors.Name, UserMigrationConnectors },
            { UserMigrationServicePlans.Name, UserMigrationServicePlans },
            { UserMigrationHiddenTab.Name, UserMigrationHiddenTab },

            { DeviceMigrationDiscovery.Name, DeviceMigrationDiscovery },
            { DeviceMigrationCustomTab1.Name, DeviceMigrationCustomTab1 },
            { DeviceMigrationCustomTab2.Name, DeviceMigrationCustomTab2 },
            { DeviceMigrationConnectors.Name, DeviceMigrationConnectors },
            { DeviceMigrationServicePlans.Name, DeviceMigrationServicePlans },
            { DeviceMigrationHiddenTab.Name, DeviceMigrationHiddenTab },

            { MailboxDiscovery.Name, MailboxDiscovery },
            { MailboxCustomTab1.Name, MailboxCustomTab1 },
            { MailboxCustomTab2.Name, MailboxCustomTab2 },
            { MailboxConnectors.Name, MailboxConnectors },
            { MailboxServicePlans.Name, MailboxServicePlans },
            { MailboxHiddenTab.Name, MailboxHiddenTab },

            { BespokeDiscovery.Name, BespokeDiscovery },
            { BespokeCustomTab1.Name, BespokeCustomTab1 },
            { BespokeCustomTab2.Name, BespokeCustomTab2 },
            { BespokeConnectors.Name, BespokeConnectors },
            { BespokeServicePlans.Name, BespokeServicePlans },
            { BespokeHiddenTab.Name, BespokeHiddenTab },

            { DeploymentUnitDiscovery.Name, DeploymentUnitDiscovery },
            { DeploymentUnitCustomTab1.Name, DeploymentUnitCustomTab1 },
            { DeploymentUnitCustomTab2.Name, DeploymentUnitCustomTab2 },
            { DeploymentUnitConnectors.Name, DeploymentUnitConnectors },
            { DeploymentUnitServicePlans.Name, DeploymentUnitServicePlans },
            { DeploymentUnitHiddenTab.Name, DeploymentUnitHiddenTab },

            { DefectDiscovery.Name, DefectDiscovery },
            { DefectCustomTab1.Name, DefectCustomTab1 },
            { DefectCustomTab2.Name, DefectCustomTab2 },
            { DefectHiddenTab.Name, DefectHiddenTab },
            { DefectServicePlans.Name, DefectServicePlans },
            { DefectConnectors.Name, DefectConnectors },

            { TaskDiscovery.Name, TaskDiscovery },
            { TaskServicePlans.Name, TaskServicePlans },
            { TaskConnectors.Name, TaskConnectors },

            { ContactDiscovery.Name, ContactDiscovery },
            { ContactServicePlans.Name, ContactServicePlans },
            { ContactConnectors.Name, ContactConnectors },

            { TestSignOffTab.Name, TestSignOffTab }
        };
    }
}
