/*
 * Wraps a custom form section for editing in the UI and converts it back to a plain section for
 * saving. On construction each field config of the section is wrapped in a CustomFieldReadExt, and
 * a Telerik QueryableCollectionView is built over that wrapped list for binding. Edits are made on
 * the wrapped list. GetCustomSectionDto first rebuilds the underlying CustomFormFields from it,
 * then copies matching properties into a new base-type instance by reflection.
 */
namespace RalreLia.Wpf.Project.CustomForms
{
    using System.Collections.ObjectModel;
    using System.Reflection;
    using RalreLia.Shared.Project.CustomForms;
    using Telerik.Windows.Data;

    public sealed class CustomClientSectionExt : CustomClientSection
    {
        public QueryableCollectionView FieldsCollectionView { get; set; }
        public ObservableCollection<CustomFieldReadExt> CustomFormFieldsExt { get; set; }

        /// <summary>
        /// UpdateUnderlyingFields must run first; otherwise the returned section would carry
        /// CustomFormFields as last assigned rather than the edited wrapped fields.
        /// </summary>
        public CustomClientSection GetCustomSectionDto()
        {
            UpdateUnderlyingFields();
            var sectionDto = new CustomClientSection();
            // The derived type's properties include the inherited ones plus the two Ext-only
            // properties, which have no counterpart on the base type and so are never copied.
            PropertyInfo[] tProps = this.GetType().GetProperties();
            PropertyInfo[] iProps = sectionDto.GetType().GetProperties();
            foreach (var tProp in tProps)
            {
                foreach (var iProp in iProps)
                {
                    // A value is copied only to a writable base property with the same name and
                    // type; the inner loop stops at the first such match.
                    if (iProp.CanWrite && tProp.Name == iProp.Name && tProp.PropertyType == iProp.PropertyType)
                    {
                        iProp.SetValue(sectionDto, tProp.GetValue(this));
                        break;
                    }
                }
            }
            return sectionDto;
        }

        public CustomClientSectionExt(CustomClientSection clientSection)
        {
            this.SectionName = clientSection.SectionName;
            this.ProjectId = clientSection.ProjectId;
            this.SectionId = clientSection.SectionId;
            this.CustomFormId = clientSection.CustomFormId;
            this.DisplayOrder = clientSection.DisplayOrder;
            this.IsVisible = clientSection.IsVisible;
            this.Tooltip = clientSection.Tooltip;
            this.Tag = clientSection.Tag;
            this.Flags = clientSection.Flags;
            this.InternalId = clientSection.InternalId;
            this.InternalName = clientSection.InternalName;
            this.CustomFormFields = clientSection.CustomFormFields;

            // CustomFormFields is assigned above first because the wrapped list is built from it.
            RefreshCustomFormFields();
        }

        public CustomClientSectionExt(string section, int customFormId, int displayOrder) : base(section, customFormId, displayOrder)
        {
            RefreshCustomFormFields();
        }

        public void UpdateUnderlyingFields()
        {
            // A new collection is built with one DTO per wrapped field, in the wrapped list's
            // order.
            this.CustomFormFields = new ObservableCollection<CustomFieldClientConfig>();
            foreach (CustomFieldReadExt fieldReadExt in this.CustomFormFieldsExt)
            {
                this.CustomFormFields.Add(fieldReadExt.GetCustomFieldReadDto());
            }
        }

        private void RefreshCustomFormFields()
        {
            this.CustomFormFieldsExt = new ObservableCollection<CustomFieldReadExt>();
            foreach (CustomFieldClientConfig customFormField in this.CustomFormFields)
            {
                this.CustomFormFieldsExt.Add(new CustomFieldReadExt(customFormField));
            }
            this.FieldsCollectionView = new QueryableCollectionView(CustomFormFieldsExt, typeof(CustomFieldReadExt));
        }
    }
}
