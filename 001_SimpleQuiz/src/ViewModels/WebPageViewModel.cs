/*
 * Empty view model; everything it has comes from BaseViewModel.
 */
namespace SimpleQuiz.ViewModels
{
    public class WebPageViewModel : BaseViewModel
    {
        public WebPageViewModel()
        {
        }
    }
}
