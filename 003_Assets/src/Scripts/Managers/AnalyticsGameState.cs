/*
 * Keeps a running offset for each of four tokens, plus a bot flag and a wicket count, so callers
 * can report how many tokens sit in each board zone. Move, Cut and Unlock write the offsets, and
 * the GetTokens methods count them, returning -1 for the home-stretch and home counts in cricket.
 * Bowled and isAllOut compare wickets with the maximum read from the AnalyticsState instance.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class AnalyticsGameState
{
    private List<int> _offsets;
    private List<bool> _didEnteredHomeOffset;
    private bool _isBot;
    private int _wickets;

    public const int NOT_CONSIDERED_OFFSET = -2;
    public const int DOOR_STEP_OFFSET = 1;
    public const int NOT_UNLOCKED_OFFSET = 0;
    public const int OUT_OF_BOARD_OFFSET = -1;
    public const int HOME_STRETCH_START_OFFSET = 53;
    public const int HOME_OFFSET = HOME_STRETCH_START_OFFSET + 4;

    public AnalyticsGameState()
    {
        _offsets = new List<int>() { 0, 0, 0, 0 };
        _didEnteredHomeOffset = new List<bool>() { false, false, false, false };
        _isBot = false;
    }

    /// <summary>
    /// Adds move to the offset with no bounds check. Outside cricket, the callback gets true only
    /// on the first move that takes this token to 53 or more, and false on every other move. In
    /// cricket it is never called.
    /// </summary>
    public void Move(int pegNumber, int move, Action<bool> didEnterHomeStretch, bool isCricket = false)
    {
        _offsets[pegNumber] += move;

        if (!isCricket)
        {
            if (_offsets[pegNumber] >= HOME_STRETCH_START_OFFSET && !_didEnteredHomeOffset[pegNumber])
            {
                didEnterHomeStretch.Invoke(true);
                _didEnteredHomeOffset[pegNumber] = true;
            }
            else
            {
                didEnterHomeStretch.Invoke(false);
            }
        }
    }

    /// <summary>
    /// In cricket a cut token goes to -1; otherwise it goes back to 0, the not-unlocked offset.
    /// </summary>
    public void Cut(int pegNumber, bool isCricket = false)
    {
        if (isCricket)
        {
            _offsets[pegNumber] = -1;
        }
        else
        {
            _offsets[pegNumber] = 0;
        }
    }

    public void Unlock(int pegNumber)
    {
        _offsets[pegNumber] = 1;
    }

    public int GetTokensInHomeStretch(bool isCricket = false)
    {
        if (!isCricket)
        {
            return _offsets.Where((pn, idx) => _offsets[idx]>=  HOME_STRETCH_START_OFFSET && _offsets[idx] < HOME_OFFSET).ToList().Count;
        }

        return -1;
    }

    public int GetTokensInHome(bool isCricket = false)
    {
        if (!isCricket)
        {
            return _offsets.Where((pn, idx) => _offsets[idx] == HOME_OFFSET).ToList().Count;
        }

        return -1;
    }

    public int GetTokensInCorner(bool isCricket = false)
    {
        if (!isCricket)
        {
            return _offsets.Where((pn, idx) => _offsets[idx] == NOT_UNLOCKED_OFFSET).ToList().Count;
        }

        // In cricket, two tokens at 0 are left out of the count. For example, three tokens at 0
        // give 1, and two or fewer give 0.
        return Math.Max(_offsets.Where((pn, idx) => _offsets[idx] == NOT_UNLOCKED_OFFSET).ToList().Count - 2, 0);
    }

    public int GetTokensOutside(bool isCricket = false)
    {
        if (!isCricket)
        {
            return _offsets.Where((pn, idx) => _offsets[idx] >= DOOR_STEP_OFFSET &&
            _offsets[idx] < HOME_STRETCH_START_OFFSET).ToList().Count;
        }

        // In cricket, counts every token at 1 or more, with no upper bound, then adds 2. With all
        // four tokens at 0, this returns 2, and the corner count returns 4 - 2 = 2.
        return _offsets.Where((pn, idx) => _offsets[idx] >= DOOR_STEP_OFFSET).ToList().Count + 2;
    }

    public bool IsBot()
    {
        return _isBot;
    }

    public void GameTie()
    {
        _wickets = 0;
    }

    public void MarkBot()
    {
        _isBot = true;
    }

    public void MarkNonBot()
    {
        _isBot = false;
    }

    /// <summary>
    /// Stops at the maximum. _wickets starts at 0 by default, and GameTie resets it to 0.
    /// </summary>
    public void Bowled()
    {
        if (_wickets < AnalyticsState.getInstance()._maxWickets)
        {
            _wickets++;
        }
    }

    public bool isAllOut()
    {
        return _wickets >= AnalyticsState.getInstance()._maxWickets;
    }
}


public static class AnalyticsInstaller
{
    /// <summary>
    /// Creates the analytics manager instance.
    /// </summary>
    public static void Install()
    {
        AnalyticsManager.getInstance();
    }
}
