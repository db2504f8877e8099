/*
 * Named list type for widgets; it adds no members.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Vellalia.Core.Interfaces;

namespace Vellalia.Core.Widgets {
    public class WidgetList : List<IWidget> {
    }
}
