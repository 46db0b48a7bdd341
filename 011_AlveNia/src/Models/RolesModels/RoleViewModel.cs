/*
 * Data carrier for a role: its descriptions, external key, ordering, inactive flag and a set of
 * per-area permissions.
 */
namespace AlveNia.Models.RolesModels
{
    public class RoleViewModel
    {
        public long ID { get; set; }
        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public string ExternalID { get; set; }
        public int? DisplayOrder { get; set; }
        public bool Inactive { get; set; }

        /// <summary>
        /// The permissions are nullable, so each can be true, false or unset. The view, edit, add
        /// and delete flags for each area are stored independently, and no member ties them
        /// together.
        /// </summary>
        public bool? ViewProperties { get; set; }
        public bool? EditProperties { get; set; }
        public bool? ViewActivities { get; set; }
        public bool? EditActivities { get; set; }
        public bool? AddActivities { get; set; }
        public bool? DeleteActivities { get; set; }
        public bool? ViewTodos { get; set; }
        public bool? EditTodos { get; set; }
        public bool? AddTodos { get; set; }
        public bool? DeleteTodos { get; set; }
        public bool? ViewAuth { get; set; }
        public bool? EditAuth { get; set; }
        public bool? ViewDocs { get; set; }
        public bool? EditDocs { get; set; }
        public bool? AddDocs { get; set; }
        public bool? DeleteDocs { get; set; }
        public bool? ViewApps { get; set; }
        public bool? EditApps { get; set; }
        public bool? LimitedRole { get; set; }
        public bool? ViewGallery { get; set; }
        public bool? EditGallery { get; set; }
        public bool? AddGallery { get; set; }
        public bool? DeleteGallery { get; set; }

        /// <summary>
        /// CanEdit and Limited are plain booleans, held apart from the nullable LimitedRole.
        /// </summary>
        public bool CanEdit { get; set; }

        public bool Limited { get; set; }
    }
}
