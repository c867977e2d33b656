/*
 * Picks the active season for a date and filters seasonal content by it. The parameterless
 * overloads use DateTime.Today, and the date overload resolves the season once before filtering.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MuzikaGromche
{
    /// <summary>
    /// Seasonal Content API.
    /// </summary>
    public static class SeasonalContentManager
    {
        /// <summary>
        /// Returns the first season in Season.All whose IsActive accepts the date, or null when
        /// none does, so list order decides overlapping seasons.
        /// </summary>
        public static Season? CurrentSeason(DateTime dateTime)
        {
            foreach (var season in Season.All)
            {
                if (season.IsActive(dateTime))
                {
                    return season;
                }
            }
            return null;
        }

        public static Season? CurrentSeason()
        {
            return CurrentSeason(DateTime.Today);
        }

        /// <summary>
        /// Items with no season always pass; when the given season is null, only those pass.
        /// </summary>
        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, Season? season) where T : ISeasonalContent
        {
            return items.Where(item => item.Season is null || item.Season == season);
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, DateTime dateTime) where T : ISeasonalContent
        {
            var season = CurrentSeason(dateTime);
            return items.Filter(season);
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items) where T : ISeasonalContent
        {
            return items.Filter(DateTime.Today);
        }
    }
}
