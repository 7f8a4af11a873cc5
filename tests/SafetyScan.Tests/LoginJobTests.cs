using SafetyScan.ViewModels;
using Xamarin.Forms;
using Xunit;
using static SafetyScan.Tests.AppDriver;

namespace SafetyScan.Tests
{
    public class LoginJobTests
    {
        [Fact]
        public async Task StartShowsLoadingThenLogin()
        {
            await StartAsync();
            Assert.True(Saw("Page: LoadingPage"));
            Assert.True(await OnMain(() => ((LoginViewModel)Shell.Current.CurrentPage.BindingContext).IsLoginShown));
        }

        [Fact]
        public async Task LoginOnNewDeviceWithAccessCodeOpensMainWithServerMenu()
        {
            await LoginAsync();
            Assert.Contains(Alerts, a => a.StartsWith("Access Code"));
            var titles = await OnMain(() => Shell.Current.Items.Select(i => i.Title).ToList());
            Assert.Equal(new[] { "SafetyScan", "Safety Docs", "Settings" }, titles);
        }
    }
}
