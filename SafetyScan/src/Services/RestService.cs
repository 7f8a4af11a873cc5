/*
 * Wraps the server's web-service endpoints. Each public method builds a form of string parameters,
 * posts it to one endpoint URL and turns the reply into models. Most calls start from
 * CreateServiceParameters, which adds the account, user and system key from the shared IVariables.
 * They then go through PostAndReturnItem, PostAndReturnList, PostAndReturnString or
 * PostAndReturnSuccess. Every request gets a fresh HttpClient from GetClientWithAuthorization,
 * which carries the session token as a bearer header when one is set. Most calls turn a
 * non-success status into null, false or default, and a 401 also runs the optional unauthorized
 * command.
 */
using Sri.Xamarin.Extensions;
using SafetyScan.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http.Headers;
using System.Windows.Input;
using Newtonsoft.Json;
using System.IO;
using Xamarin.Forms;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using SafetyScan.ViewModels;
using MenuItem = SafetyScan.Models.MenuItem;

namespace SafetyScan.Services
{
    public class RestService : IRestService
    {
        /// <summary>
        /// Source of the account ID, user ID, UUID, login name and session token. Each request
        /// reads these values at call time, so values changed after construction, such as a token
        /// set after login, apply to later requests.
        /// </summary>
        private readonly IVariables _Variables;
        /// <summary>
        /// Run with the response's reason phrase when a checked request fails with 401. It stays
        /// null when the constructor gets none, and then a 401 is handled like any other failure
        /// status.
        /// </summary>
        private readonly ICommand _unauthorizedCommand;

        /// <summary>
        /// Base address of every endpoint below, read once when the type is initialized. The
        /// SAFETYSCAN_SERVER environment variable wins when it is set; otherwise the built-in
        /// default is used.
        /// </summary>
        private static string safetyScansDomain = Environment.GetEnvironmentVariable("SAFETYSCAN_SERVER") ?? "https://login.inspection-portal.example";
        /// <summary>
        /// Each endpoint URL is composed from the domain during type initialization. The fields are
        /// internal static and not readonly, so code in the same assembly can point one endpoint
        /// elsewhere without touching the others.
        /// </summary>
        internal static string SafetyDocsUrl = $"{safetyScansDomain}/SafetyDocs.asmx/GetActiveSafetyDocs";
        internal static string GetMenuUrl = $"{safetyScansDomain}/SafetyScan.asmx/GetMenu";
        internal static string ProcessLoginTokenUrl = $"{safetyScansDomain}/SafetyScan.asmx/processloginToken";
        internal static string UserLoginStepOneUrl = $"{safetyScansDomain}/SafetyScan.asmx/UserLoginStepOne";
        internal static string UserLoginStepTwoUrl = $"{safetyScansDomain}/SafetyScan.asmx/UserLoginStepTwo";
        internal static string ResetPasswordUrl = $"{safetyScansDomain}/SafetyScan.asmx/ResetPassword";
        internal static string VerifyUUIDWithSettingsUrl = $"{safetyScansDomain}/SafetyScan.asmx/VerifyUUIDWithSettings";
        internal static string LoginHelpUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoginHelp";
        internal static string GetScanSummaryUrl = $"{safetyScansDomain}/SafetyScan.asmx/GetScanSummaryWithDate";
        internal static string LoadAssetUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadAsset";
        internal static string LoadInspectionHistoryUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadInspectionHistory";
        internal static string LoadInspectionDetailUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadInspectionDetail";
        internal static string LoadChecklistsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadChecklists";
        internal static string LoadInspectionUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadInspectionV1";
        internal static string LoadPhotosUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadPhotos";
        internal static string DeletePhotoUrl = $"{safetyScansDomain}/SafetyScan.asmx/DeletePhoto";
        internal static string FileUploadUrl = $"{safetyScansDomain}/SafetyScan.asmx/FileUpload";
        internal static string AddInspectionUrl = $"{safetyScansDomain}/SafetyScan.asmx/AddInspectionV1";
        internal static string LoadConditionsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadConditions";
        internal static string LoadAssetTypesUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadAssetTypes";
        internal static string LoadLocationsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadLocations";
        internal static string LoadBuildingsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadBuildings";
        internal static string LoadFloorsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadFloors";
        internal static string LoadAreasUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadAreas";
        internal static string LoadZonesUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadZones";
        internal static string LoadCategoriesUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadCategories";
        internal static string LoadDivisionsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadDivisions";
        internal static string LoadStatusesUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadStatuses";
        internal static string UpdateAssetNewUrl = $"{safetyScansDomain}/SafetyScan.asmx/UpdateAssetNew";
        internal static string AssetPhotoUploadUrl = $"{safetyScansDomain}/SafetyScan.asmx/AssetPhotoUpload";
        internal static string ReplaceAssetUrl = $"{safetyScansDomain}/SafetyScan.asmx/ReplaceAsset";
        internal static string LoadTasksUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadTasks";
        internal static string LoadRouteSchedulesUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadRouteSchedules";
        internal static string LoadRouteScheduleInspectionsUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadRouteScheduleInspections";
        internal static string LoadAssetInRouteUrl = $"{safetyScansDomain}/SafetyScan.asmx/LoadAssetInRoute";

        /// <summary>
        /// Both arguments are optional. Without variables, the IVariables registered with the Splat
        /// locator is resolved once here and kept. Without a command, 401 responses get no special
        /// handling.
        /// </summary>
        public RestService(IVariables variables = null, ICommand unauthorizedCommand = null)
        {
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
            if (unauthorizedCommand != null)
                _unauthorizedCommand = unauthorizedCommand;
        }

        /// <summary>
        /// Send data via POST Method to webservice url
        /// </summary>
        /// <param name="uri">"WebServiceUrl/MethodName"</param>
        /// <returns>JsonString</returns>
        public async Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters)
        {
            // Stays null unless the whole post-and-read path succeeds.
            string contentdata = null;

            using (HttpClient http = GetClientWithAuthorization())
            {
                // Any exception from building the form, sending or reading the body is swallowed
                // by the empty catch. The caller then gets null, the same result as a non-success
                // status, and can't tell the two cases apart.
                try
                {
                    FormUrlEncodedContent formEncodedData = new FormUrlEncodedContent(parameters);

                    HttpResponseMessage responseMessage = await http.PostAsync(uri, formEncodedData);
                    if (!responseMessage.IsSuccessStatusCode)
                    {
                        TryHandleUnauthorizedResponse(responseMessage);
                        return null;
                    }

                    contentdata = await GetJsonString(responseMessage);
                }
                catch (Exception)
                {
                }
            }

            return contentdata;
        }

        public async Task<List<MenuItem>> GetMenuAsync()
        {
            var parameters = CreateServiceParameters();
            // Adds the same user ID a second time under the key scanUserId, next to the userId
            // already set by CreateServiceParameters.
            parameters["scanUserId"] = _Variables.ScanUserId.ToString();

            return await PostAndReturnList<MenuItem>(GetMenuUrl, parameters);
        }

        public async Task<ScanUser> ProcessLoginTokenAsync(string token)
        {
            // Sends only the system key and the token, without the account and user IDs that
            // CreateServiceParameters would add.
            var parameters = new Dictionary<string, string>();
            parameters["syskey"] = "SYSKEY_PLACEHOLDER";
            parameters["token"] = token;

            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                var post = await http.PostAsync(ProcessLoginTokenUrl, content);

                if (!post.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(post);
                    return null;
                }

                var response = await GetJsonString(post);

                // The reply is read as a JSON array of users and the first one is taken. An empty
                // array gives null.
                var users = JsonConvert.DeserializeObject<List<ScanUser>>(response);

                return users?.FirstOrDefault();
            }
        }

        public async Task<string> UserLoginStepOneAsync(string username)
        {
            // First of the two login steps: it sends the username with the device UUID and a
            // tablet flag of "1" or "0".
            var parameters = new Dictionary<string, string>();
            parameters["username"] = username;
            parameters["uuid"] = _Variables.UUID;
            parameters["tablet"] = _Variables.IsTablet() ? "1" : "0";
            parameters["syskey"] = "SYSKEY_PLACEHOLDER";

            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                var post = await http.PostAsync(UserLoginStepOneUrl, content);

                if (!post.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(post);
                    return null;
                }

                var response = await GetJsonString(post);

                // The reply body is expected to be a single JSON string value, which is returned
                // as is to the caller.
                return JsonConvert.DeserializeObject<string>(response);
            }
        }

        public async Task<ScanUser> UserLoginStepTwoAsync(string username, string password, string accessCode)
        {
            // Second login step: it adds the password and access code to the fields sent in step
            // one.
            var parameters = new Dictionary<string, string>();
            parameters["username"] = username;
            parameters["password"] = password;
            parameters["uuid"] = _Variables.UUID;
            parameters["accessCode"] = accessCode;
            parameters["tablet"] = _Variables.IsTablet() ? "1" : "0";
            parameters["syskey"] = "SYSKEY_PLACEHOLDER";

            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                var post = await http.PostAsync(UserLoginStepTwoUrl, content);

                if (!post.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(post);
                    return null;
                }

                var response = await GetJsonString(post);

                // A blank reply is returned as no user before any JSON parsing is attempted.
                if (string.IsNullOrWhiteSpace(response))
                {
                    return null;
                }

                var users = JsonConvert.DeserializeObject<List<ScanUser>>(response);

                return users?.FirstOrDefault();
            }
        }

        public async Task ResetPassword(string username)
        {
            // Posts the username and discards the response. Neither the status code nor a 401 is
            // inspected, so the caller learns nothing of the outcome, while network errors still
            // surface as exceptions.
            var parameters = new Dictionary<string, string>();
            parameters["username"] = username;
            parameters["syskey"] = "SYSKEY_PLACEHOLDER";

            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                await http.PostAsync(ResetPasswordUrl, content);
            }
        }

        public async Task<ScanUser> VerifyUUIDAsync()
        {
            // Uses the stored login name and device UUID rather than arguments, and sends no
            // password.
            var parameters = new Dictionary<string, string>();
            parameters["username"] = _Variables.UsersLogin;
            parameters["uuid"] = _Variables.UUID;
            parameters["tablet"] = _Variables.IsTablet() ? "1" : "0";
            parameters["syskey"] = "SYSKEY_PLACEHOLDER";

            // A failed request (a null list) or an empty list gives no user.
            var result = await PostAndReturnList<ScanUser>(VerifyUUIDWithSettingsUrl, parameters);

            return result?.FirstOrDefault();

        }

        /// <summary>
        /// Returns a new dictionary on each call, so callers can add or overwrite keys without
        /// affecting other requests. Its three keys are read from _Variables at call time.
        /// </summary>
        public Dictionary<string, string> CreateServiceParameters()
        {
            return new Dictionary<string, string>
            {
                {"accountId", _Variables.AccountID.ToString() },
                {"syskey", "SYSKEY_PLACEHOLDER" },
                {"userId", _Variables.ScanUserId.ToString() }
            };
        }

        /// <summary>
        /// Unlike the POST helpers, this doesn't check the status itself. GetByteArrayAsync throws
        /// on a non-success status, so a 401 here never reaches the unauthorized command.
        /// </summary>
        public async Task<byte[]> GetBytes(string url)
        {
            using (HttpClient http = GetClientWithAuthorization())
            {
                return await http.GetByteArrayAsync(url);
            }
        }

        public async Task<ScanSummary> GetScanSummary()
        {
            var parameters = CreateServiceParameters();
            // DateTime.Now.ToString() formats local time with the device's current culture, so the
            // text of currentDateTime differs between device settings.
            parameters["currentDateTime"] = DateTime.Now.ToString();

            // A failed request (a null list) gives no summary.
            return (await PostAndReturnList<ScanSummary>(GetScanSummaryUrl, parameters))?.FirstOrDefault();
        }

        public async Task<Asset> GetAsset(string equipmentId)
        {
            var parameters = CreateServiceParameters();
            parameters["equipmentId"] = equipmentId;

            // Returns null when no asset matches the equipment ID. A failed request throws, so that
            // the callers can tell it from no asset.
            return (await PostAndReturnList<Asset>(LoadAssetUrl, parameters)).FirstOrDefault();
        }

        /// <summary>
        /// Gives null when the request fails, and an empty list when it succeeds with no rows.
        /// </summary>
        public Task<List<InspectionHistory>> GetInspectionHistory(string assetId)
        {
            var parameters = CreateServiceParameters();
            parameters["assetId"] = assetId;

            return PostAndReturnList<InspectionHistory>(LoadInspectionHistoryUrl, parameters);
        }

        public Task<List<InspectionDetail>> GetInspectionDetail(string inspectionId)
        {
            var parameters = CreateServiceParameters();
            parameters["inspectionId"] = inspectionId;

            return PostAndReturnList<InspectionDetail>(LoadInspectionDetailUrl, parameters);
        }

        public Task<List<Inspection>> GetInspection(string assetId, string checklistId)
        {
            var parameters = CreateServiceParameters();
            parameters["assetId"] = assetId;
            parameters["checklistId"] = checklistId;
            // Local time travels in three parts. The first is the creation time as
            // culture-formatted local text. The second is the UTC offset as TimeSpan text, for
            // example "-05:00:00" for five hours behind UTC. The third is the zone's standard
            // name, which stays the standard name even while daylight saving time is in effect.
            parameters["inspectionCreateDate"] = DateTime.Now.ToString();
            parameters["offset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            parameters["timeZone"] = TimeZoneInfo.Local.StandardName;

            return PostAndReturnList<Inspection>(LoadInspectionUrl, parameters);
        }

        public Task<List<Photo>> GetPhotos(string inspectionId, string inspectionItemId)
        {
            var parameters = CreateServiceParameters();
            parameters["inspectionId"] = inspectionId;
            parameters["inspectionItemId"] = inspectionItemId;

            return PostAndReturnList<Photo>(LoadPhotosUrl, parameters);
        }

        public Task<bool> DeletePhoto(string inspectionItemPicId)
        {
            var parameters = CreateServiceParameters();
            parameters["inspectionItemPicId"] = inspectionItemPicId;

            return PostAndReturnSuccess(DeletePhotoUrl, parameters);
        }

        public async Task<bool> UpdatePhotoAsync(string inspectionId, string inspectionItemId, string inspectionItemPicId, string description, byte[] photo)
        {
            // Sends the form fields and the image as multipart parts instead of URL-encoded form
            // data. It returns false on a non-success status and true otherwise, without reading
            // the reply body.
            var parameters = CreateServiceParameters();
            parameters["inspectionId"] = inspectionId;
            parameters["inspectionItemId"] = inspectionItemId;
            parameters["inspectionItemPicId"] = inspectionItemPicId;
            parameters["desc"] = description;

            var multiContent = new MultipartFormDataContent();

            // Each parameter becomes a text part named by its key. StringContent throws on a null
            // value, so description and the IDs must not be null.
            foreach (KeyValuePair<string, string> entry in parameters)
            {
                multiContent.Add(new StringContent(entry.Value), entry.Key);
            }

            // The image goes in the part named "img" with a fixed file name on every upload,
            // whatever the actual format of the bytes.
            multiContent.Add(new StreamContent(new MemoryStream(photo)), "img", "filename.jpg");

            using (HttpClient http = GetClientWithAuthorization())
            {
                HttpResponseMessage responseMessage = await http.PostAsync(FileUploadUrl, multiContent);
                if (!responseMessage.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(responseMessage);
                    return false;
                }
                return true;
            }

        }

        public Task<string> SaveInspection(List<Inspection> inspection, bool complete)
        {
            //All items should have the same inspection and asset IDs
            var firstInspection = inspection.First();

            var parameters = CreateServiceParameters();
            parameters["assetId"] = firstInspection.AssetId.ToString();
            parameters["inspectionId"] = firstInspection.InspectionId.ToString();
            parameters["complete"] = complete ? Constants.Yes : Constants.No;
            parameters["inspectionCreateDate"] = DateTime.Now.ToString();
            parameters["offset"] = DateTimeOffset.Now.Offset.ToString();
            parameters["timeZone"] = TimeZoneInfo.Local.StandardName;

            // Each inspection item maps to one answer. Null text fields become empty strings, so
            // the JSON carries "" rather than null. The question type is cast to int and sent as
            // text, so a value of 3 becomes "3".
            var answers = inspection.Select(x =>
                new InspectionAnswer
                {
                    QuestionTypeId = ((int)x.QuestionTypeId).ToString(),
                    InspectionItemId = x.InspectionItemId,
                    CheckListItemId = x.CheckListItemId,
                    CheckListItemDetailId = x.ChecklistItemDetailId,
                    ItemOptionValue = x.ItemOptionValue ?? string.Empty,
                    ItemValue = x.ItemValue ?? string.Empty,
                    MonitorItem = x.MonitorFlag,
                    ImmediatelyCorrected = x.CorrectedImmediately,
                    Notes = x.Notes ?? string.Empty,
                    Fail = x.FailedFlag,
                })
                .ToList();

            // The whole answer list travels as one JSON text in the json form field, beside the
            // ordinary fields.
            parameters["json"] = JsonConvert.SerializeObject(answers);

            // The reply is deserialized as a JSON string; null on a non-success status.
            return PostAndReturnItem<string>(AddInspectionUrl, parameters);
        }

        public Task<string> SaveAsset(Asset asset)
        {
            // Every asset field is sent on each save, not only the changed ones. The integer IDs
            // and condition are converted with ToString().
            var parameters = CreateServiceParameters();
            parameters["assetId"] = asset.AssetId.ToString();
            parameters["assetTypeId"] = asset.AssetTypeId.ToString();
            parameters["assetName"] = asset.Name;
            parameters["assetTagId"] = asset.TagId;
            parameters["assetMfg"] = asset.Manufacturer;
            parameters["assetModel"] = asset.Model;
            parameters["assetVendor"] = asset.Vendor;
            parameters["assetSize"] = asset.Size;
            parameters["assetSerialNumber"] = asset.SerialNumber;
            parameters["locationId"] = asset.LocationId.ToString();
            parameters["buildingId"] = asset.BuildingId.ToString();
            parameters["floorId"] = asset.FloorId.ToString();
            parameters["areaId"] = asset.AreaId.ToString();
            parameters["zoneId"] = asset.ZoneId.ToString();
            parameters["categoryId"] = asset.CategoryId.ToString();
            parameters["divisionId"] = asset.DivisionId.ToString();
            parameters["condition"] = asset.Condition.ToString();
            parameters["status"] = asset.AssetStatus;
            // Latitude and longitude keep a decimal point, whatever the device's culture.
            parameters["lat"] = asset.Latitude.ToString(CultureInfo.InvariantCulture);
            parameters["lon"] = asset.Longitude.ToString(CultureInfo.InvariantCulture);
            parameters["monitorFlag"] = asset.MonitorFlag;
            parameters["failedFlag"] = asset.FailedFlag;
            parameters["maintDate"] = asset.MaintenanceDate;
            parameters["maintName"] = asset.MaintenanceName;

            return PostAndReturnItem<string>(UpdateAssetNewUrl, parameters);
        }

        public async Task<string> SaveAssetPhoto(int assetId, byte[] photoBytes)
        {
            var parameters = CreateServiceParameters();
            parameters["assetId"] = assetId.ToString();
            parameters["desc"] = string.Empty;

            var multiContent = new MultipartFormDataContent();

            foreach (var entry in parameters)
            {
                multiContent.Add(new StringContent(entry.Value), entry.Key);
            }

            multiContent.Add(new StreamContent(new MemoryStream(photoBytes)), "img", "filename.jpg");

            using (HttpClient http = GetClientWithAuthorization())
            {
                var post = await http.PostAsync(AssetPhotoUploadUrl, multiContent);

                return await GetJsonString(post);
            }
        }

        public Task<string> ReplaceAsset(int assetId, int replacementAssetId)
        {
            // Sends both asset IDs; the reply is deserialized as a JSON string, or null on
            // failure.
            var parameters = CreateServiceParameters();
            parameters["assetId"] = assetId.ToString();
            parameters["replacementAssetId"] = replacementAssetId.ToString();

            return PostAndReturnItem<string>(ReplaceAssetUrl, parameters);
        }

        public Task<List<ScheduledTask>> GetTasks(string frequency)
        {
            // The frequency text is passed through unchanged as the freq field.
            var parameters = CreateServiceParameters();
            parameters["freq"] = frequency;

            return PostAndReturnList<ScheduledTask>(LoadTasksUrl, parameters);
        }

        public Task<List<RouteSchedule>> GetRouteSchedules()
        {
            // Needs only the common account, system key and user fields.
            var parameters = CreateServiceParameters();
            return PostAndReturnList<RouteSchedule>(LoadRouteSchedulesUrl, parameters);
        }

        public Task<List<RouteScheduleInspection>> GetRouteScheduleInspections(int routeScheduleId)
        {
            var parameters = CreateServiceParameters();
            parameters["routeScheduleId"] = routeScheduleId.ToString();
            return PostAndReturnList<RouteScheduleInspection>(LoadRouteScheduleInspectionsUrl, parameters);
        }

        public async Task<bool> GetIsAssetInRoute(string assetTagId, int routeScheduleId)
        {
            var parameters = CreateServiceParameters();
            parameters["equipmentId"] = assetTagId;
            parameters["routeScheduleId"] = routeScheduleId.ToString();

            // The reply is compared as plain text, not deserialized. Only "Yes" counts after
            // trimming surrounding whitespace, and the test is case-sensitive. So " Yes\n" gives
            // true, while "yes" or a JSON-quoted "\"Yes\"" gives false.
            var result = await PostAndReturnString(LoadAssetInRouteUrl, parameters);
            return result.Trim() == "Yes";
        }

        /// <summary>
        /// Every method that reads reply text passes the body through the RemoveXmlElements
        /// extension here before any JSON parsing.
        /// </summary>
        private async Task<string> GetJsonString(HttpResponseMessage response)
        {
            return (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
        }

        /// <summary>
        /// A null result means the request failed; an empty list means it succeeded with no rows.
        /// </summary>
        private async Task<List<T>> PostAndReturnList<T>(string url, Dictionary<string, string> parameters)
        {
            return await PostAndReturnItem<List<T>>(url, parameters);
        }

        /// <summary>
        /// Returns default(T) on a non-success status, which is null for the string and list types
        /// used here. Unlike PostWebServiceAsync, exceptions from sending or from JSON parsing
        /// propagate to the caller.
        /// </summary>
        private async Task<T> PostAndReturnItem<T>(string url, Dictionary<string, string> parameters)
        {
            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                var post = await http.PostAsync(url, content);

                if (!post.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(post);
                    return default(T);
                }

                var response = await GetJsonString(post);

                return JsonConvert.DeserializeObject<T>(response);
            }
        }

        /// <summary>
        /// Returns the reply text without JSON parsing, or null on a non-success status.
        /// </summary>
        private async Task<string> PostAndReturnString(string url, Dictionary<string, string> parameters)
        {
            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                var post = await http.PostAsync(url, content);

                if (!post.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(post);
                    return null;
                }

                return await GetJsonString(post);
            }
        }


        /// <summary>
        /// Reports only whether the status was a success; the reply body is ignored.
        /// </summary>
        private async Task<bool> PostAndReturnSuccess(string url, Dictionary<string, string> parameters)
        {
            using (HttpClient http = GetClientWithAuthorization())
            {
                var content = new FormUrlEncodedContent(parameters);
                var post = await http.PostAsync(url, content);

                if (!post.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(post);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Creates a new client for each request, which the caller's using block disposes. The
        /// token is read at this moment. A null or empty token sends no Authorization header, which
        /// is the case for calls made before a session exists.
        /// </summary>
        private HttpClient GetClientWithAuthorization()
        {
            var client = new HttpClient();

            if (!string.IsNullOrEmpty(_Variables.SessionToken))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _Variables.SessionToken);
            }

            return client;
        }

        /// <summary>
        /// Acts only on a 401 when a command was supplied. Every other failure status is left to
        /// the caller's return value.
        /// </summary>
        private void TryHandleUnauthorizedResponse(HttpResponseMessage httpResponse)
        {
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized && _unauthorizedCommand != null)
            {
                _unauthorizedCommand.Execute(httpResponse.ReasonPhrase);
                return;
            }
        }

    }
}
