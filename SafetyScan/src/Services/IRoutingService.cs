using System.Threading.Tasks;
using SafetyScan.Models;
using SafetyScan.ViewModels.Questions;

namespace SafetyScan.Services
{
    /// <summary>
    /// Page navigation (ShellRoutingService). In SafetyScan.Services because the view models that
    /// take it import only that namespace.
    /// </summary>
    public interface IRoutingService
    {
        Task NavigateTo(string route);
        Task GoBack();
        Task GoBackModal();
        Task LoginAssistance();
        Task FindAsset(int routeScheduleId = 0, string routeFrequency = "");
        Task AssetDetails(Asset asset, bool goBackFirst = false, int routeScheduleId = 0, string routeFrequency = "");
        Task EditQuestion(QuestionBase question);
        Task EditAsset(Asset asset, bool isForReplacement = false);
        Task ReplaceAsset(Asset asset, int routeScheduleId = 0, string routeFrequency = "");
    }
}
