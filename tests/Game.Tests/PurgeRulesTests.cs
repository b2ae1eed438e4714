// The rules jobs 9 to 12 rest on: the purge event calculation and the progress GameHistory keeps.
using System.Collections.Generic;
using System.Linq;
using LansaRen.ThePurgeAR;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Calls the purge calculator and GameHistory directly instead of driving a scene. Each rule is
    /// checked over Runs calculations so that it has to hold across many sequences. Calculate
    /// repairs every active item in the shared item set and then applies the given earlier damage.
    /// It runs GetPurgeEventSequence with that purge's properties, and Damage reads back the points
    /// the calculation took from each item.
    /// </summary>
    public class PurgeRulesTests
    {
        /// <summary>
        /// Number of calculations each rule is checked over.
        /// </summary>
        const int Runs = 200;

        /// <summary>
        /// Items placed for each purge, three, four and five of them.
        /// </summary>
        static readonly Dictionary<int, int[]> Placements = new Dictionary<int, int[]>
        {
            [1] = new[] { 0, 1, 4 },
            [2] = new[] { 0, 1, 2, 4 },
            [3] = new[] { 0, 1, 2, 3, 4 },
        };

        /// <summary>
        /// The cast throws for any item whose properties are not ActiveDefenseProperties, so only
        /// call it for active items.
        /// </summary>
        static ActiveDefenseProperties Active(int item) { return (ActiveDefenseProperties)Assets.ItemSet.items[item].properties; }

        /// <summary>
        /// Natural defence points minus current health; for example 10 natural points and 4 left
        /// gives 6.
        /// </summary>
        static int Damage(int item) { return Active(item).naturalDefensePoints - Active(item).CurrentHealth(); }

        /// <summary>One purge's calculation for the given items of the set, their earlier damage as given.</summary>
        static List<PurgeEvent> Calculate(int purge, int[] items, params (int item, int damage)[] earlier)
        {
            // The set's items are shared across calls, so everything is repaired first to stop one
            // run's damage leaking into the next. The as-cast with ?. skips items that are not
            // active.
            foreach (DefenseItem item in Assets.ItemSet.items) (item.properties as ActiveDefenseProperties)?.RepairDefense();
            foreach (var (item, damage) in earlier) Active(item).DamageDefense(damage);
            // Purge numbers start at 1 while Assets.Purges is indexed from 0, so purge 1 uses
            // Purges[0].
            return Assets.PurgeCalculator.GetPurgeEventSequence(items.Select(k => Assets.ItemSet.items[k]).ToList(), Assets.Purges[purge - 1]);
        }

        /// <summary>
        /// Across the active items of each placement, the total damage must equal the given attack
        /// points: 5 for three items and 4 for five.
        /// </summary>
        [Theory]
        [InlineData(1, new[] { 0, 1, 4 }, 5)]
        [InlineData(1, new[] { 0, 1, 3, 4, 5 }, 4)]
        public void InspirationLowersTheAttackPointsDownToThePurgesMinimum(int purge, int[] items, int attackPoints)
        {
            using Session s = new Session(start: false);
            for (int run = 0; run < Runs; run++)
            {
                Calculate(purge, items);
                Assert.Equal(attackPoints, items.Where(k => Assets.ItemSet.items[k].properties is ActiveDefenseProperties).Sum(Damage));
            }
        }

        /// <summary>
        /// Every active item's damage stays between 0 and the purge's maxAttackPoints in every run.
        /// </summary>
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void NoItemTakesMoreThanThePurgesMaxAttackPoints(int purge)
        {
            using Session s = new Session(start: false);
            int[] active = Placements[purge].Where(k => Assets.ItemSet.items[k].properties is ActiveDefenseProperties).ToArray();
            for (int run = 0; run < Runs; run++)
            {
                Calculate(purge, Placements[purge]);
                Assert.All(active, k => Assert.InRange(Damage(k), 0, Assets.Purges[purge - 1].maxAttackPoints));
            }
        }

        /// <summary>
        /// Undamaged items never receive a deathblow. With item 0 already down 8, a deathblow
        /// appears exactly when item 0 ends with no health, and it falls only on item 0. With item
        /// 1 also down 6, a deathblow always appears, on an item with no health left and as that
        /// item's last event.
        /// </summary>
        [Fact]
        public void ADeathblowFallsOnlyOnAnItemWhoseHealthIsUsedUpAndOnItsLastAttack()
        {
            using Session s = new Session(start: false);
            for (int run = 0; run < Runs; run++)
            {
                Assert.DoesNotContain(Calculate(1, Placements[1]), e => e.deathblow);
                List<PurgeEvent> events = Calculate(1, Placements[1], (0, 8));
                Assert.All(events.Where(e => e.deathblow), e => Assert.Same(Assets.ItemSet.items[0], e.itemAffected));
                Assert.Equal(Active(0).CurrentHealth() <= 0, events.Any(e => e.deathblow));
                events = Calculate(1, Placements[1], (0, 8), (1, 6));
                Assert.Contains(events, e => e.deathblow);
                Assert.All(events.Where(e => e.deathblow), e => Assert.True(((ActiveDefenseProperties)e.itemAffected.properties).CurrentHealth() <= 0 && events.Last(x => x.itemAffected == e.itemAffected) == e));
            }
        }

        [Fact]
        public void WhenNoItemReachesAnAttackOnlyTheShortfallIsAddedForOne()
        {
            using Session s = new Session(start: false);
            (Active(0).damageRate, Active(1).damageRate, Active(1).naturalDefensePoints) = (5, 5, 10);
            for (int run = 0; run < Runs; run++)
            {
                PurgeEvent attack = Assert.Single(Calculate(1, new[] { 0, 1, 3 }));
                // IndexOf maps the attacked item back to its index so Damage can read it; a single
                // attack of exactly 5 is expected.
                Assert.Equal(5, Damage(Assets.ItemSet.items.IndexOf(attack.itemAffected)));
            }
        }

        /// <summary>
        /// Waves start at 1 and rise by at most one per event, event times never decrease, and each
        /// time lies between the calculator's initial quiet time and the purge time minus its
        /// end-of-round buffer.
        /// </summary>
        [Theory]
        [InlineData(3)]
        public void EveryAttackFallsInAWaveInsideThePurgeTime(int purge)
        {
            using Session s = new Session(start: false);
            PurgeProperties properties = Assets.Purges[purge - 1];
            for (int run = 0; run < Runs; run++)
            {
                List<PurgeEvent> events = Calculate(purge, Placements[purge]);
                Assert.NotEmpty(events);
                Assert.Equal(1, events[0].waveIndex);
                Assert.All(events, e => Assert.InRange(e.eventTime, Assets.PurgeCalculator.initialQuietTime, properties.purgeTime - Assets.PurgeCalculator.endOfRoundBuffer));
                for (int i = 1; i < events.Count; i++)
                {
                    Assert.InRange(events[i].waveIndex, events[i - 1].waveIndex, events[i - 1].waveIndex + 1);
                    Assert.True(events[i].eventTime >= events[i - 1].eventTime);
                }
            }
        }

        /// <summary>
        /// Three survivals from a fresh record give current purges 2, 3, 4 and highest 1, 2, 3,
        /// each reported as a new high. ClearPurgeCount resets the current purge but keeps the
        /// highest, so the next survivals to 2, 3 and 4 report false and leave the highest at 3.
        /// Only reaching 5 beats it.
        /// </summary>
        [Fact]
        public void OnlyAPurgeAboveTheHighestSurvivedIsANewHighScore()
        {
            using Session s = new Session(start: false);
            GameHistory.LoadGameData();
            var results = new List<(bool, int, int)>();
            for (int survived = 0; survived < 3; survived++)
            {
                results.Add((GameHistory.UpdatePurgeCounts(3), GameHistory.currentGameData.currentPurge, GameHistory.currentGameData.highestSurvivedPurge));
            }
            GameHistory.ClearPurgeCount();
            for (int survived = 0; survived < 4; survived++)
            {
                results.Add((GameHistory.UpdatePurgeCounts(3), GameHistory.currentGameData.currentPurge, GameHistory.currentGameData.highestSurvivedPurge));
            }
            Assert.Equal(new[] { (true, 2, 1), (true, 3, 2), (true, 4, 3), (false, 2, 3), (false, 3, 3), (false, 4, 3), (true, 5, 4) }, results);
        }
    }
}
