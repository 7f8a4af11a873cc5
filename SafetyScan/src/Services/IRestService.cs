/*
 * Declares the app's calls to its web service, all asynchronous except CreateServiceParameters.
 * Sign-in has several entry points, and each gives a ScanUser: a username step followed by a step
 * with password and access code, a login token, or a device UUID check. Most ids cross as strings,
 * but SaveAssetPhoto, ReplaceAsset and GetRouteScheduleInspections take ints. Writes report back a
 * string, except DeletePhoto and UpdatePhotoAsync, which give a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyScan.Models;

namespace SafetyScan.Services
{
    public interface IRestService
    {
        /// <summary>
        /// Takes its parameters in the same Dictionary&lt;string, string&gt; shape that
        /// CreateServiceParameters returns.
        /// </summary>
        Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters);
        Task<List<MenuItem>> GetMenuAsync();
        Task<ScanUser> ProcessLoginTokenAsync(string token);
        Task<string> UserLoginStepOneAsync(string username);
        Task<ScanUser> UserLoginStepTwoAsync(string username, string password, string accessCode);
        Task ResetPassword(string username);
        Task<ScanUser> VerifyUUIDAsync();
        Dictionary<string, string> CreateServiceParameters();
        Task<byte[]> GetBytes(string url);
        Task<ScanSummary> GetScanSummary();
        Task<Asset> GetAsset(string equipmentId);
        Task<List<InspectionHistory>> GetInspectionHistory(string assetId);
        Task<List<InspectionDetail>> GetInspectionDetail(string inspectionId);
        Task<List<Inspection>> GetInspection(string assetId, string checklistId);
        Task<List<Photo>> GetPhotos(string inspectionId, string inspectionItemId);
        Task<bool> DeletePhoto(string inspectionItemPicId);
        Task<bool> UpdatePhotoAsync(string inspectionId, string inspectionItemId, string inspectionItemPicId, string description, byte[] photo);
        /// <summary>
        /// Sends the whole item list in one call rather than one item at a time.
        /// </summary>
        Task<string> SaveInspection(List<Inspection> inspection, bool complete);
        Task<string> SaveAsset(Asset asset);
        Task<string> SaveAssetPhoto(int assetId, byte[] photoBytes);
        Task<string> ReplaceAsset(int assetId, int replacementAssetId);
        Task<List<ScheduledTask>> GetTasks(string frequency);
        Task<List<RouteSchedule>> GetRouteSchedules();
        Task<List<RouteScheduleInspection>> GetRouteScheduleInspections(int routeScheduleId);
        Task<bool> GetIsAssetInRoute(string assetTagId, int routeScheduleId);
    }
}
