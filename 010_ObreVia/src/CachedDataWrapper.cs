/*
 * Gives subclasses lazily loaded, per-instance lookup lists (item types, catalog item types, user
 * names, statuses, event types, field groups, roles, currencies, message type names) plus the
 * current culture ID. Each list property creates its service on first read, fetches once, then
 * returns the same list object, so a caller that modifies it changes what later reads see. A list
 * reloads only while its backing field is null, so a null result is fetched again on the next
 * read, while an empty list is kept. Two services are built eagerly with the instance, and the
 * culture ID is never cached.
 */
using System.Collections.Generic;
using AlveNia.Models;
using AlbeRio;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Models.StatusModels;
using AlveNia.Models.ContractFieldGroupModels;
using AlveNia.Models.RolesModels;
using AlveNia.Models.CurrencyModels;
using AlveNia.Models.EventTypeModels;


namespace ObreVia
{
    /// <summary>
    /// Has no constructor, so an instance starts with every lazy field null except the two eagerly
    /// created services.
    /// </summary>
    public class CachedDataWrapper
    {
        private ItemTypeService itemTypesService;
        private List<ItemTypeViewModel> _ItemTypeAndCategoryModels;
        /// <summary>
        /// Example: the first read builds ItemTypeService and calls GetItemTypeAndCategoryModels; a
        /// second read returns the cached list at once without touching the service.
        /// </summary>
        protected List<ItemTypeViewModel> itemTypeAndCategoryModels
        {
            get
            {
                if (_ItemTypeAndCategoryModels != null)
                    return _ItemTypeAndCategoryModels;

                // The service is kept in its own field, so a reload after a null result reuses it
                // rather than creating another.
                if (itemTypesService == null)
                {
                    itemTypesService = new ItemTypeService();
                }
                _ItemTypeAndCategoryModels = itemTypesService.GetItemTypeAndCategoryModels();
                return _ItemTypeAndCategoryModels;
            }
        }

        /// <summary>
        /// Created when the wrapper is constructed, unlike the lazily created services, and exposed
        /// directly to subclasses.
        /// </summary>
        protected ListTypeFieldService listTypeFieldsService = new ListTypeFieldService();
       
        private CatalogItemTypeService catalogItemTypesService;
        private List<ItemTypeViewModel> _CatalogItemTypeModels;
        protected List<ItemTypeViewModel> catalogItemTypeModels
        {
            get
            {
                if (_CatalogItemTypeModels != null)
                    return _CatalogItemTypeModels;

                if (catalogItemTypesService == null)
                {
                    catalogItemTypesService = new CatalogItemTypeService();
                }
                _CatalogItemTypeModels = catalogItemTypesService.GetCategoryTypeModels();
                return _CatalogItemTypeModels;
            }
        }

        /// <summary>
        /// Also constructed eagerly with each wrapper and available to subclass code for the
        /// wrapper's lifetime.
        /// </summary>
        protected CatalogService catalogService = new CatalogService();
        
        private UserService usersService;
        private List<KeyValuePair<long, string>> _userNames;
        /// <summary>
        /// Pairs of a long key and a string from GetUserNames, cached like the other lists.
        /// </summary>
        protected List<KeyValuePair<long, string>> userFullNames
        {
            get
            {
                if (_userNames != null)
                    return _userNames;

                if (usersService == null)
                {
                    usersService = new UserService();
                }
                _userNames = usersService.GetUserNames();
                return _userNames;

            }
        }

        private StatusService statusesService;
        private List<StatusViewModel> _StatusModels;
        protected List<StatusViewModel> statusModels
        {
            get
            {
                if (_StatusModels != null)
                    return _StatusModels;

                if (statusesService == null)
                {
                    statusesService = new StatusService();
                }
                _StatusModels = statusesService.GetStatusModels();
                return _StatusModels;
            }
        }

        private EventTypeService eventTypesService;
        private List<EventTypeViewModel> _EventTypesModels;
        protected List<EventTypeViewModel> eventTypesModels
        {
            get
            {
                if (_EventTypesModels != null)
                    return _EventTypesModels;

                if (eventTypesService == null)
                {
                    eventTypesService = new EventTypeService();
                }
                _EventTypesModels = eventTypesService.GetEventTypesModels();
                return _EventTypesModels;
            }

        }

        private FieldGroupsOfItemsService fieldGroupsService;
        private List<FieldGroupViewModel> _FieldGroupsModels;
        /// <summary>
        /// Backed by FieldGroupsOfItemsService and follows the same load-once rule as the other
        /// lists.
        /// </summary>
        protected List<FieldGroupViewModel> fieldGroupsModels
        {
            get
            {
                if (_FieldGroupsModels != null)
                    return _FieldGroupsModels;

                if (fieldGroupsService == null)
                {
                    fieldGroupsService = new FieldGroupsOfItemsService();
                }
                _FieldGroupsModels = fieldGroupsService.GetFieldGroupModels();
                return _FieldGroupsModels;
            }
        }

        private RoleService rolesService;
        private List<RoleViewModel> _RoleModels;
        protected List<RoleViewModel> roleModels
        {
            get
            {
                if (_RoleModels != null)
                    return _RoleModels;

                if (rolesService == null)
                {
                    rolesService = new RoleService();
                }
                _RoleModels = rolesService.GetRoleModels();
                return _RoleModels;
            }
        }
        private CurrencyService currencysService;
        private List<CurrencyViewModel> _CurrencyModels;
        /// <summary>
        /// Cached after the first load, so currency changes made after that read are not seen by
        /// this instance.
        /// </summary>
        protected List<CurrencyViewModel> currencyModels
        {
            get
            {
                if (_CurrencyModels != null)
                    return _CurrencyModels;

                if (currencysService == null)
                {
                    currencysService = new CurrencyService();
                }
                _CurrencyModels = currencysService.GetCurrencyModels();
                return _CurrencyModels;
            }
        }

        private CultureService culturesService;
        private string _CurrentCultureID;
        /// <summary>
        /// Unlike the lists, this reads CurrentCultureID from the service on every access, so it
        /// follows culture changes; only the service instance is reused.
        /// </summary>
        protected string CurrentCultureID
        {
            get
            {
                if (culturesService == null)
                {
                    culturesService = new CultureService();
                }
                // The backing field is overwritten each time and only holds the latest value read.
                _CurrentCultureID = culturesService.CurrentCultureID;
                return _CurrentCultureID;
            }
        }

        private MessageTypeService messageTypesService;
        private List<KeyValuePair<long, string>> _MessageTypeNames;
        /// <summary>
        /// Same long-to-string pair shape as userFullNames, loaded once from GetMessageTypeNames.
        /// </summary>
        protected List<KeyValuePair<long, string>> messageTypeNames
        {
            get
            {
                if (_MessageTypeNames != null)
                    return _MessageTypeNames;

                if (messageTypesService == null)
                {
                    messageTypesService = new MessageTypeService();
                }
                _MessageTypeNames = messageTypesService.GetMessageTypeNames();
                return _MessageTypeNames;
            }
        }
        

    }
}
