/*
 * Computes the top-left point for a message window of a given size. It reads the task bar edge
 * from ITaskBar and the work area from ISystemParameters, then places the window in the work-area
 * corner away from the task bar. The window is kept 20 units from the side edge and 16 units from
 * the top or bottom edge.
 */
using System.Windows;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using static Dalrotia.Spotlight.UI.ViewModels.Helper.TaskBar.NativeTaskBar;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    /// <summary>
    /// Gets the position where the messages should be displayed
    /// based on the task bar's position.
    /// </summary>
    public class WindowPositioner : IWindowPositioner
    {
        private readonly ISystemParameters _systemParameters;
        private readonly ITaskBar _taskBar;
        /// <summary>
        /// Gap kept between the window and the left or right edge of the work area.
        /// </summary>
        private const double HorizontalMargin = 20.0;
        /// <summary>
        /// Gap kept between the window and the top or bottom edge of the work area.
        /// </summary>
        private const double VerticalMargin = 16.0;

        public WindowPositioner(ISystemParameters systemParameters, ITaskBar taskBar)
        {
            _systemParameters = systemParameters;
            _taskBar = taskBar;
        }

        /// <inheritdoc />
        public Point GetMessageAreaPosition(Size windowSize)
        {
            TaskBarEdge taskBarEdge = _taskBar.GetTaskBarEdge();
            
            return GetMessageAreaPosition(taskBarEdge, windowSize);
        }

        private Point GetMessageAreaPosition(TaskBarEdge taskBarPosition, Size windowSize)
        {
            Rect workArea = _systemParameters.WorkArea;
            
            // Both offsets start at 0, so a TaskBarEdge value with no case below yields the point
            // (0, 0).
            double leftOffset = 0.0, topOffset = 0.0;

            switch (taskBarPosition)
            {
                case TaskBarEdge.Bottom:
                case TaskBarEdge.Right:
                    // Positions measured from the right or bottom edge are truncated to whole
                    // numbers by the int cast. Example: work area 0,0 to 1920,1040 with a 360x120
                    // window gives left 1920-360-20 = 1540 and top 1040-120-16 = 904.
                    leftOffset = (int)(workArea.Right - windowSize.Width - HorizontalMargin);
                    topOffset = (int)(workArea.Bottom - windowSize.Height - VerticalMargin);
                    break;

                case TaskBarEdge.Top:
                    leftOffset = (int)(workArea.Right - windowSize.Width - HorizontalMargin);
                    // For a top task bar the window hangs from the top of the work area; this
                    // value is not truncated, so fractional coordinates are kept.
                    topOffset = workArea.Top + VerticalMargin;
                    break;

                case TaskBarEdge.Left:
                    // For a left task bar the window sits 20 units inside the left edge of the
                    // work area, at the same bottom height as in the default case.
                    leftOffset = workArea.Left + HorizontalMargin;
                    topOffset = (int)(workArea.Bottom - windowSize.Height - VerticalMargin);
                    break;
            }

            return new Point(leftOffset, topOffset);
        }
    }
}
