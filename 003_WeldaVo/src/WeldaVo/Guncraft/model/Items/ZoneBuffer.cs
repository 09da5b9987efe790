/*
 * Keeps a fixed-size ring of timestamped, world-transformed hit zones so a past pose can be
 * fetched later. Add writes each snapshot over the oldest slot and advances the head; Lookup walks
 * backward from the newest slot to the one around the requested time and may blend sphere centres
 * between two snapshots.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft.model.Items {
	internal class ZoneBuffer {
		private readonly int _size;
		private int _numberOfZones;
		private int _currentHead;
		internal HistoricZone[] _historicZones;
		private static readonly Zone[] EmptyArray = new Zone[0];

		internal ZoneBuffer(int size) {
			_size = size;
		}

		/// <summary>
		/// Storage is allocated on the first call, and the zone count is fixed from that call's
		/// list.
		/// </summary>
		internal void Add(float time, Matrix world, List<Zone> objectZone) {
			if (_historicZones == null) {
				_numberOfZones = objectZone.Count;
				_historicZones = new HistoricZone[_size];
				for (int i = 0; i < _size; i++) {
					_historicZones[i] = new HistoricZone {
						Time = -1,
						TransformedZones = new Zone[_numberOfZones]
					};

					for (int x = 0; x < _numberOfZones; x++) {
						_historicZones[i].TransformedZones[x] = new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(), 0f);
					}
				}
			}

			HistoricZone parent = _historicZones[_currentHead];
			parent.Time = time;
			for (int i = 0; i < _numberOfZones; i++) {
				parent.TransformedZones[i].CollisionPart = objectZone[i].CollisionPart;
				parent.TransformedZones[i].DamageRatio = objectZone[i].DamageRatio;
				parent.TransformedZones[i].BoundingSphere = objectZone[i].BoundingSphere.Transform(world);
			}

			// Wraps to the start: with size 4, head 3 becomes 0, so slot 0 is overwritten next.
			_currentHead = (_currentHead + 1)%_size;
		}

		internal Zone[] Lookup(float time) {
			Zone[] zone = EmptyArray;

			if (_historicZones != null) {
				// Newest written slot; with head 0 and size 4 this is slot 3.
				int previous = (_currentHead - 1 + _size)%_size;
				float prevTime;
				do {
					zone = _historicZones[previous].TransformedZones;
					prevTime = (float) _historicZones[previous].Time;
					previous = (previous - 1 + _size)%_size;
				} while (previous != _currentHead && _historicZones[previous].Time >= time);

				HistoricZone lookup = _historicZones[previous];
				// Unfilled slots hold time -1, so no blending happens against them.
				if (lookup.Time > 0 && prevTime > time) {
					for (int i = 0; i < zone.Length; i++) {
						zone[i].BoundingSphere.Center = 
							lookup.TransformedZones[i].BoundingSphere.Center +
							(zone[i].BoundingSphere.Center - lookup.TransformedZones[i].BoundingSphere.Center)*
							(float)((time - lookup.Time)/(prevTime - lookup.Time));
					}
				}
			}

			return zone;
		}

		internal class HistoricZone {
			internal double Time;
			internal Zone[] TransformedZones;
		}
	}
}
