/*
 * Keeps a stack of view controllers and shows only the top one's view, in a content panel below a
 * navigation bar. Pushing and popping both swap the panel's contents and rebuild the bar. The
 * bar's title comes from the top controller, and its left panel gets a back button when more than
 * one controller is stacked. Clicking that button pops the top controller.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace UIKit
{
    public class UINavigationController
        : UIViewController
    {
        private readonly Stack<UIViewController> _viewControllers;
        private readonly Panel _contentPanel;
        private readonly NavigationControllerNavigationBar _navigationControllerNavigationBar;

        public UINavigationController()
            : base()
        {
            _viewControllers = new Stack<UIViewController>(1);

            _contentPanel = new Panel() { Dock = DockStyle.Fill };
            View.Controls.Add(_contentPanel);

            _navigationControllerNavigationBar = new NavigationControllerNavigationBar() { Dock = DockStyle.Top };            
            View.Controls.Add(_navigationControllerNavigationBar);
        }

        public UINavigationController(UIViewController rootViewController)
            : this()
        {
            PushViewController(rootViewController, false);
        }

        public void PushViewController(UIViewController viewController, bool animated)
        {
            _viewControllers.Push(viewController);
            // Sets the child's back-reference so it can reach this controller.
            viewController.NavigationController = this;
            // Clearing the panel first means only one controller's view is ever in it.
            _contentPanel.Controls.Clear();
            _contentPanel.Controls.Add(viewController.View);
            SetNavigationBarValues();
        }

        public UIViewController PopViewControllerAnimated(bool animated)
        {
            // Throws InvalidOperationException when nothing is stacked.
            var result = _viewControllers.Pop();
            SetNavigationBarValues();
            _contentPanel.Controls.Clear();

            if (_viewControllers.Count > 0)
                _contentPanel.Controls.Add(TopViewController.View);

            return result;
        }

        private void SetNavigationBarValues()
        {
            _navigationControllerNavigationBar.Title = TopViewController.Title;
            _navigationControllerNavigationBar.LeftPanel.Controls.Clear();
            _navigationControllerNavigationBar.RightPanel.Controls.Clear();

            if(_viewControllers.Count > 1)
            {
                // ViewControllers lists the stack top first, so index 1 is the controller just
                // below the top, the one a back press reveals. With A pushed and then B, the
                // button shows A's title.
                var button = new Button()
                {
                    Text = ViewControllers[1].Title,
                    Height = _navigationControllerNavigationBar.LeftPanel.Height
                };

                button.Click += (s, e) => 
                {
                    PopViewControllerAnimated(true);
                };

                _navigationControllerNavigationBar.LeftPanel.Controls.Add(button);
            }
        }

        public UIViewController TopViewController
        {
            get => _viewControllers.Peek();
        }

        /// <summary>
        /// Returns a new array on each call, ordered from top to bottom.
        /// </summary>
        public UIViewController[] ViewControllers
        {
            get => _viewControllers.ToArray();
        }

        public UINavigationBar NavigationBar
        {
            get => null;
        }
    }
}
