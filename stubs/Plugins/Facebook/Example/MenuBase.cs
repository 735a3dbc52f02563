// Stand-in of the Facebook Unity SDK's example scenes (Facebook.Unity.Example): MenuBase; a host calls
// DrawGui() where Unity would call OnGUI. See README.md.
namespace Facebook.Unity.Example
{
    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        public void DrawGui() { GetGui(); }

        protected void HandleResult(IResult result)
        {
            if (result == null) { LastResponse = "Null Response"; LogView.AddLog(LastResponse); return; }
            if (!string.IsNullOrEmpty(result.Error))
            {
                Status = "Error - Check log for details";
                LastResponse = "Error Response:\n" + result.Error;
            }
            else if (result.Cancelled)
            {
                Status = "Cancelled - Check log for details";
                LastResponse = "Cancelled Response:\n" + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Status = "Success - Check log for details";
                LastResponse = "Success Response:\n" + result.RawResult;
            }
            else LastResponse = "Empty Response\n";
            LogView.AddLog(result.ToString());
        }
    }
}
