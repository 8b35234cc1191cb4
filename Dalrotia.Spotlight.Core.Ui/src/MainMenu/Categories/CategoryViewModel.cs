/*
 * Mirrors a primary category model's notification flag and progress into bindable properties. Both
 * subscriptions are registered as anchors on the base view model. Each progress value sets the
 * displayed progress and also whether a background task counts as running.
 */
using System;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using DynamicData.Binding;
using static System.Windows.Input.MouseButton;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal sealed class CategoryViewModel : MainMenuItemViewModel, ICategoryViewModel
    {
        private bool _isNotificationVisible;
        private int _progress;
        private bool _isRunning;

        public CategoryViewModel(
            ICategoryModel model,
            Resources.IImagePathProvider imagePath,
            Dalrotia.Spotlight.Common.Interface.ITranslator translator,
            Foundation.IViewModel defaultPage,
            Badges.IBadgeFactory badgeFactory)
            : base(model, imagePath, translator, defaultPage, badgeFactory)
        {
            AddAnchor(model.IsNotificationOnProperty.Subscribe(x => IsNotificationVisible = x));

            AddAnchor(model.ProgressProperty.Subscribe(x =>
            {
                BackgroundTaskProgress = x;
                // Running is derived from progress: 0 gives false, 35 gives true, and a negative
                // value also gives false.
                IsBackgroundTaskRunning = x > 0;
            }));
        }

        public bool IsNotificationVisible
        {
            get => _isNotificationVisible;

            set => SetProperty(ref _isNotificationVisible, value);
        }

        public int BackgroundTaskProgress
        {
            get => _progress;

            set => SetProperty(ref _progress, value);
        }

        public bool IsBackgroundTaskRunning
        {
            get => _isRunning;

            set => SetProperty(ref _isRunning, value);
        }
    }
}
