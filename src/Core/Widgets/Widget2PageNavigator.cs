/*
 * Keeps an ordered list of pages, the index of the page on show, and a stack of earlier indices
 * for going back. NavigateToPage hides the current page, shows the target, pushes the old index on
 * forward moves and raises BeforeNavigation. Update must then be called each frame; once no page
 * reports InTransition it raises AfterNavigation once. Reaching StartPageIndex empties the back
 * stack, and new requests are refused while any page is in transition.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Vellalia.Core.Widgets {
    public class Widget2PageNavigator {
        /// <summary>
        /// A page's index is its insertion position, and both activePageIndex and pageStack store
        /// these indices.
        /// </summary>
        private List<Widget2Page> pages = new List<Widget2Page>();
        private Stack<int> pageStack = new Stack<int>();
        private int activePageIndex;

        /// <summary>
        /// Set when a navigation starts and cleared by Update once transitions finish, so
        /// AfterNavigation fires once per navigation.
        /// </summary>
        private bool navigation = false;

        /// <summary>
        /// The setter only changes the index; it neither shows nor hides pages nor touches the back
        /// stack.
        /// </summary>
        public int ActivePageIndex {
            get { return activePageIndex; }
            set { activePageIndex = value; }
        }

        public Widget2Page ActivePage {
            get { return pages[activePageIndex]; }
        }

        public int PageCount {
            get { return pages.Count; }
        }

        /// <summary>
        /// Index of the startup page used to clear the page stack
        /// </summary>
        public int StartPageIndex;

        public event EventHandler BeforeNavigation;
        public event EventHandler AfterNavigation;

        public void Update() {
            // Polled each frame, so the flag stays set through every frame of the transition.
            if (navigation && !IsNavigating) {
                DoAfterNavigation();
            }
        }

        /// <summary>
        /// Adds a new page to page manager
        /// </summary>
        /// <param name="page">The page to add</param>
        public void AddPage(Widget2Page page) {
            // A page added twice keeps its first index.
            if (!pages.Contains(page))
                pages.Add(page);
        }

        /// <summary>
        /// Find in the collection a page of the specified type
        /// </summary>
        /// <param name="type">The type to look for</param>
        /// <returns>Returns the page or NULL if no page matches the type</returns>
        public Widget2Page FindPage(Type type) {
            // Needs an exact type match, so a subclass of the requested type is not found; the
            // first match wins.
            foreach (var page in pages)
                if (page.GetType() == type)
                    return page;

            return null;
        }

        public Widget2Page Page(int index) {
            return pages[index];
        }

        public bool NavigateToPage(Widget2Page toPage, bool forward) {
            if (IsNavigating)
                return false;

            if (toPage == null)
                return false;

            var fromPage = pages[activePageIndex];

            fromPage.Visible = false;
            toPage.Visible = true;

            // NavigateBack passes false so the popped index is not pushed again.
            if (forward)
                pageStack.Push(activePageIndex);

            activePageIndex = pages.IndexOf(toPage);

            // For example, going from page 3 to start page 0 clears the stack, so NavigateBack
            // from there returns false.
            if (activePageIndex == StartPageIndex)
                pageStack.Clear();

            DoStartNavigation();

            return true;
        }

        public bool NavigateToPage(Type type) {
            var page = FindPage(type);

            // A type with no page gives null, which makes the call return false.
            return NavigateToPage(page, true);
        }

        public bool NavigateBack() {
            if (IsNavigating)
                return false;

            if (pageStack.Count == 0)
                return false;

            // The index leaves the stack before navigating, so repeated calls walk further back
            // one page each.
            var index = pageStack.Pop();
            var page = pages[index];

            return NavigateToPage(page, false);
        }

        public bool ActivePageIs(Type type) {
            if (activePageIndex < 0)
                return false;

            return pages[activePageIndex].GetType() == type;
        }

        public int PageIndexOf(Type type) {
            for (var i = 0; i < pages.Count; i++)
                if (pages[i].GetType() == type)
                    return i;

            return -1;
        }

        public bool IsNavigating {
            get {
                foreach (var widget in pages)
                    if (widget.InTransition)
                        return true;

                return false;
            }
        }

        protected void DoStartNavigation() {
            // Raised after visibility and the active index have already changed.
            navigation = true;
            if (BeforeNavigation != null)
                BeforeNavigation(this, EventArgs.Empty);
        }

        protected void DoAfterNavigation() {
            navigation = false;
            if (AfterNavigation != null)
                AfterNavigation(this, EventArgs.Empty);
        }
    }
}
