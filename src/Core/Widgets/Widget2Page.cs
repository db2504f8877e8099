/*
 * A Widget2 that adds nothing to its base.
 */
using Vellalia.Core.Interfaces;

namespace Vellalia.Core.Widgets
{
	public class Widget2Page : Widget2
	{
		public Widget2Page(IWidgetManager manager, IWidget parent)
			: base(manager, parent)
		{
		}
	}
}
