/*
 * Returns one JSON list of last-time values from nine lookup services, each tagged with a fixed
 * number from 1 to 9 that identifies its source. Every service is created in the constructor. MVC
 * normally builds one controller per request, so the services last only for that request.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using AlbeRio;

namespace DaltaLor.Controllers
{
    public class CacheController : Controller
    {
        private readonly CurrencyService _currencyService;
        private readonly CultureService _cultureService;
        private readonly UserService _userService;
        private readonly EventTypeService _eventTypeService;
        private readonly StatusService _statusService;
        private readonly MessageTypeService _messageTypeService;
        private readonly RoleService _roleService;
        private readonly CatalogService _catalogService;
        private readonly ContractService _contractService;
        private readonly FieldGroupsOfItemsService _fieldGroupsOfItemsService;
        private readonly ItemTypeService _itemTypeService;

        public CacheController()
        {
            _currencyService = new CurrencyService();
            _cultureService = new CultureService();
            _userService = new UserService();
            _eventTypeService = new EventTypeService();
            _statusService = new StatusService();
            _messageTypeService = new MessageTypeService();
            _roleService = new RoleService();
            _contractService = new ContractService();
            _fieldGroupsOfItemsService = new FieldGroupsOfItemsService();
            _itemTypeService = new ItemTypeService();
        }

        [HttpGet]
        public ActionResult GetCacheKeys()
        {
            // Numbers map to sources in this order: 1 currency, 2 users, 3 event types, 4
            // statuses, 5 message types, 6 roles, 7 contracts, 8 item field groups, 9 item types.
            // The number is the only label each entry carries in the output, so renumbering
            // changes its meaning for any reader.
            var cachedKeyValues = new List<KeyValuePair<int, string>>();
            cachedKeyValues.Add(new KeyValuePair<int, string>(1, _currencyService.GetLastTime(_cultureService.CurrentCultureID)));
            // Users and contracts are read without a culture, while the other seven pass the
            // current culture ID from CultureService.
            cachedKeyValues.Add(new KeyValuePair<int, string>(2, _userService.GetLastTime()));
            cachedKeyValues.Add(new KeyValuePair<int, string>(3, _eventTypeService.GetLastTime(_cultureService.CurrentCultureID)));
            cachedKeyValues.Add(new KeyValuePair<int, string>(4, _statusService.GetLastTime(_cultureService.CurrentCultureID)));
            cachedKeyValues.Add(new KeyValuePair<int, string>(5, _messageTypeService.GetLastTime(_cultureService.CurrentCultureID)));
            cachedKeyValues.Add(new KeyValuePair<int, string>(6, _roleService.GetLastTime(_cultureService.CurrentCultureID)));
            cachedKeyValues.Add(new KeyValuePair<int, string>(7, _contractService.GetLastTime()));
            cachedKeyValues.Add(new KeyValuePair<int, string>(8, _fieldGroupsOfItemsService.GetLastTime(_cultureService.CurrentCultureID)));
            cachedKeyValues.Add(new KeyValuePair<int, string>(9, _itemTypeService.GetLastTime(_cultureService.CurrentCultureID)));
            // AllowGet is needed here because MVC refuses to return JSON to a GET request without
            // it.
            return Json(cachedKeyValues, JsonRequestBehavior.AllowGet);
        }
    }
}
