/*
 * Keeps one shared registry of pseudo-random generators, keyed by each generator's Guid, and
 * tracks which one is selected. The private constructor registers a RandomCryptoNumberGen and
 * selects it, so GetSelectedRndmGen has an entry to return from the start. Registering a generator
 * replaces any stored generator of the same runtime type. Reads and writes of the dictionary are
 * done under a lock.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.PseudoRandomGenerators;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    public class PseudoRandomGenManager
    {
        private static PseudoRandomGenManager _instance;

        private readonly Dictionary<System.Guid, PseudoRandomGen> _pseudoRandomGens;

        private readonly object _lock = new object();

        private PseudoRandomGenManager()
        {
            _pseudoRandomGens = new Dictionary<System.Guid, PseudoRandomGen>();
            RegisterPseudoRndmGenerators(new RandomCryptoNumberGen(), true);
        }

        /// <summary>
        /// The single instance is created the first time Instance is read.
        /// </summary>
        public static PseudoRandomGenManager Instance => _instance ?? (_instance = new PseudoRandomGenManager());

        public System.Guid SelectedPsRndmGenGuid { get; private set; }

        public PseudoRandomGen GetSelectedRndmGen()
        {
            lock (_lock)
                return _pseudoRandomGens[SelectedPsRndmGenGuid];
        }

        public void RegisterPseudoRndmGenerators(PseudoRandomGen prndmg, bool toUse)
        {
            if (prndmg == null)
                return;
            lock (_lock)
            {
                var toRemove = new List<System.Guid>();
                foreach (var kv in _pseudoRandomGens)
                {
                    // The comparison is by exact runtime type, so a subclass does not replace its
                    // base. For example, registering a second RandomCryptoNumberGen removes the
                    // first one before the new one is added.
                    if (kv.Value.GetType() == prndmg.GetType())
                        toRemove.Add(kv.Key);
                }

                foreach (var id in toRemove)
                {
                    _pseudoRandomGens.Remove(id);
                }
                // Dictionary.Add throws if the Guid is already stored under a generator of a
                // different type.
                _pseudoRandomGens.Add(prndmg.PseudoRNDMGenGuid, prndmg);
            }
            // When toUse is false, the generator is stored but the current selection stays as it
            // was.
            if (toUse)
                SelectedPsRndmGenGuid = prndmg.PseudoRNDMGenGuid;
        }
    }
}
