/*
 * Contract for the view model of one game, wrapping a Game object with display data and commands
 * to play it or change its optimization mode, plus a factory that builds one view model from each
 * Game.
 */
using Dalrotia.Spotlight.Plugin.GameBooster.Interface.Response;
using System;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Interfaces
{
    public interface IGameViewModel
    {
        string Name { get; }

        DateTime LastPlayed { get; }

        Int64 OptimizedGameSessions { get; }
        
        string Path { get; }

        /// <summary>
        /// Path matching is left to the implementation rather than plain equality on Path.
        /// </summary>
        bool IsPathEquals(string otherPath);

        bool IsNeverPlayed { get; }

        bool IsOptimizationEnabled { get; set; }

        bool IsJustAdded { get; set; }

        bool IsPlayInProgress { get; }

        Game Game { get; }

        ICommand PlayGameCommand { get; }

        ICommand ChangeOptimizationModeCommand { get; }
    }

    public interface IGameViewModelFactory
    {
        IGameViewModel Create(Game game);
    }
}
