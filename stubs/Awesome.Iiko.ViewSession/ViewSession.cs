// Stand-in for the maker's Awesome.Iiko.ViewSession library: the plug-in only creates the session.
namespace Awesome.Iiko.ViewSession
{
	public interface IViewSession
	{
	}

	public class ViewSession : IViewSession
	{
		public ViewSession(Enums.ProcessAttachingType attachingType)
		{
		}
	}
}

namespace Awesome.Iiko.ViewSession.Enums
{
	public enum ProcessAttachingType
	{
	}
}
