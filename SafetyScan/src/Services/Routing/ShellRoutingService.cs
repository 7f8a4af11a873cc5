/*
 * Navigation for the app's Shell: each method turns a request into a Shell route string, or a page
 * push or pop, on Shell.Current. Objects too large for a query string are handed over through
 * static Passed properties on the target view model, set before navigating. The route schedule ID
 * and frequency travel as query parameters.
 */
using System.Threading.Tasks;
using SafetyScan.Models;
using SafetyScan.ViewModels;
using SafetyScan.ViewModels.Questions;
using SafetyScan.Views;
using Xamarin.Forms;

namespace SafetyScan.Services.Routing
{
    public class ShellRoutingService : IRoutingService
    {
        public ShellRoutingService()
        {
        }

        public Task NavigateTo(string route)
        {
            return Shell.Current.GoToAsync(route);
        }

        public Task GoBack()
        {
            return Shell.Current.Navigation.PopAsync();
        }

        public Task GoBackModal()
        {
            return Shell.Current.Navigation.PopModalAsync();
        }

        public Task LoginAssistance()
        {
            return Shell.Current.Navigation.PushModalAsync(new LoginAssistance());
        }

        public Task FindAsset(int routeScheduleId = 0, string routeFrequency = "")
        {
            // The defaults give "findasset?routeScheduleId=0&routeFrequency=". The frequency is
            // inserted without escaping.
            var route = $"findasset?routeScheduleId={routeScheduleId}&routeFrequency={routeFrequency}";

            return NavigateTo(route);
        }

        public Task AssetDetails(Asset asset, bool goBackFirst = false, int routeScheduleId = 0, string routeFrequency = "")
        {
            AssetDetailsViewModel.PassedAsset = asset;

            // A leading "../" pops the current page first, so the detail page replaces it instead
            // of stacking above it.
            var route = goBackFirst ? "../" : string.Empty;
            route += "assetdetail";
            route += $"?routeScheduleId={routeScheduleId}&routeFrequency={routeFrequency}";

            return NavigateTo(route);
        }

        public Task EditQuestion(QuestionBase question)
        {
            EditQuestionViewModel.PassedQuestion = question;

            return NavigateTo("editquestion");
        }

        public Task EditAsset(Asset asset, bool isForReplacement = false)
        {
            EditAssetViewModel.PassedAsset = asset;

            // The bool is formatted as "True" or "False" in the query.
            return NavigateTo($"editasset?forReplacement={isForReplacement}");
        }

        public Task ReplaceAsset(Asset asset, int routeScheduleId = 0, string routeFrequency = "")
        {
            ReplaceAssetViewModel.PassedAssetToReplace = asset;
            // Clears any replacement left over from an earlier visit, so the page starts without
            // one.
            ReplaceAssetViewModel.PassedReplacementAsset = null;

            return NavigateTo($"replaceasset?routeScheduleId={routeScheduleId}&routeFrequency={routeFrequency}");
        }
    }
}
