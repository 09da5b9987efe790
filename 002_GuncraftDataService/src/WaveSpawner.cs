/*
 * Drives server-side enemy waves. The constructor reads an XML file from the executable's
 * directory. Each wave element becomes a RenderBatch holding a Version and a list of CounterSet
 * steps. Update is called with total game time. It decides when the next step is due, checking
 * elapsed delay and whether any AI enemy in roundManager.Ticker is still alive. SendWaveState
 * records the chosen wave, step and cycle, then broadcasts them with the step's counters to every
 * server connection. Once a wave's steps are all sent and its enemies are gone, the wave's Version
 * is broadcast, and after a pause the spawner moves on. After the last wave it jumps to wave 4 in
 * the next cycle.
 */
#pragma warning disable 105
using System;
using System.Collections.Generic;
using System.Xml;
using Lidgren.Network;
#pragma warning restore 105

/// <summary>
/// Reads the wave definitions and tells the clients which enemies to spawn
/// </summary>
internal sealed class WaveSpawner
{
	private GameHost2 _world;
	/// <summary>
	/// waveIndex selects the entry in waves, and stepIndex is the next step of that wave to send;
	/// cycle counts passes through the wave list.
	/// </summary>
	internal byte waveIndex;
	internal byte stepIndex;
	internal byte cycle;
	internal List<RenderBatch> waves;
	/// <summary>
	/// Controls when new enemies can be spawned in
	/// </summary>
	private float _spawnDelay;
	/// <summary>
	/// Accumulates only on frames with no enemies after a wave's last step; the flag below makes
	/// the Version broadcast happen once per wave end.
	/// </summary>
	private float _waitingForWaveBeatTimer;
	private bool _waitingForWaveBeat;
	/// <summary>
	/// Kept so Update can derive elapsed time from successive totals; on the first call it is 0, so
	/// the whole total counts as elapsed.
	/// </summary>
	private float _lastTotalSeconds;
	internal string statusText;

	internal WaveSpawner(GameHost2 w)
	{
		_world = w;
		waves = new List<RenderBatch>();
		using (XmlTextReader docReader = new XmlTextReader(GameState2.GetExeDirectory() + ResourceStrings.ResolveString(474038353)))
		{
			// A null XmlResolver stops the reader from resolving external entities or DTDs.
			docReader.XmlResolver = null;
			if (!docReader.EOF)	ReadChargen(docReader); // parse all nodes
		}
		// Before any wave is sent, the label shows wave 1.
		statusText = string.Format(ResourceStrings2.WaveLabelFormat(), 1);
	}

	private static Random ChargenRandomizer = new Random();

	/// <summary>
	/// Tells the spawner that time has passed, allowing it to decide whether or not to start the next spawn step
	/// </summary>
	/// <param name="gameTimeTotalSeconds">Total game time in seconds</param>
	internal void Update(float gameTimeTotalSeconds)
	{
		float elapsedSeconds = gameTimeTotalSeconds - _lastTotalSeconds;
		_lastTotalSeconds = gameTimeTotalSeconds;
		_spawnDelay += elapsedSeconds;

		bool enemiesAlive = false;
		// Scanning stops at the first actor of any of the nine AI enemy kinds.
		foreach (MonsterActor character in _world.roundManager.Ticker.Values)
		{
			if (character.Kind == CreatureKind.AerialAIEnemy ||
				character.Kind == CreatureKind.GroundAIEnemy ||
				character.Kind == CreatureKind.BossAIEnemy ||
				character.Kind == CreatureKind.SoldierAIEnemy ||
				character.Kind == CreatureKind.SniperSoldierAIEnemy ||
				character.Kind == CreatureKind.RifleSoldierAIEnemy ||
				character.Kind == CreatureKind.BazookaSoldierAIEnemy ||
				character.Kind == CreatureKind.GraboidBoss ||
				character.Kind == CreatureKind.MiniGraboid)
			{
				enemiesAlive = true;
				break;
			}
		}

		// This branch is taken once every step of the current wave has been sent and more than 5
		// seconds have passed since the last send.
		if (stepIndex >= waves[waveIndex].Entries.Count && _spawnDelay > 5f)
		{
			if (!enemiesAlive)
			{
				if (!_waitingForWaveBeat)
				{
					_world.roundManager.BroadcastValue(waves[waveIndex].Version);
					_waitingForWaveBeat = true;
				}

				// If enemies appear again, the timer keeps its value instead of restarting.
				_waitingForWaveBeatTimer += elapsedSeconds;
				if (_waitingForWaveBeatTimer > 5f)
				{
					if (waveIndex + 1 >= waves.Count)
					{
						SendWaveState(4, 0, (byte) (cycle + 1));
					}
					else
					{
						SendWaveState((byte) (waveIndex + 1), 0, cycle);
					}
					// SendWaveState has just set stepIndex to 0 and sent step 0, so this makes it
					// 1, the next step due.
					stepIndex++;
					_waitingForWaveBeatTimer = 0f;
					_waitingForWaveBeat = false;
					return;
				}
			}
		}
		else if (_spawnDelay > 5f)
		{
			// A step is sent 5 seconds after the previous one if no enemies are alive, otherwise
			// once the delay reaches its progress value. With progress 20 and enemies still
			// fighting, it goes out 20 seconds after the previous send.
			if (!enemiesAlive || _spawnDelay >= waves[waveIndex].Entries[stepIndex].progress)
			{
				SendWaveState(waveIndex, stepIndex, cycle);
				stepIndex++;
			}
		}
	}

	/// <summary>
	/// Sets the current wave state and sends it to all connected clients
	/// </summary>
	internal void SendWaveState(byte waveChanger, byte stepChanger, byte cycleChanger)
	{
		waveIndex = waveChanger;
		stepIndex = stepChanger;
		cycle = cycleChanger;
		// Resetting the delay restarts the 5-second gate that Update checks before any further
		// send.
		_spawnDelay = 0f;
		// The displayed wave number runs on across cycles: wave index 2 in cycle 1 shows 2 + 1 + 6
		// = 9.
		statusText = string.Format(ResourceStrings2.WaveLabelFormat(), waveIndex + 1 + 6 * cycle);

		// stepChanger must be below this wave's Entries.Count or the lookup throws.
		CounterSet entry = waves[waveIndex].Entries[stepIndex];
		NetOutgoingMessage message = _world.Server.CreateMessage();
		// The message layout is type, wave, step, the wave's step count and cycle, then sixteen
		// counters. Each counter is cast to a byte, so in the default unchecked context 300 is
		// sent as 44.
		message.Write((byte)MessageType.SpawnEnemy);
		message.Write(waveIndex);
		message.Write(stepIndex);
		message.Write((byte)waves[waveIndex].Entries.Count);
		message.Write(cycle);
		message.Write((byte)entry.spawnCount);
		message.Write((byte)entry.delayTicks);
		message.Write((byte)entry.comboCount);
		message.Write((byte)entry.timerTicks);
		message.Write((byte)entry.levelIndex);
		message.Write((byte)entry.livesLeft);
		message.Write((byte)entry.scoreValue);
		message.Write((byte)entry.retryCount);
		message.Write((byte)entry.loopCount);
		message.Write((byte)entry.frameIndex);
		message.Write((byte)entry.frameCount);
		message.Write((byte)entry.shotCount);
		message.Write((byte)entry.hitCount);
		message.Write((byte)entry.missCount);
		message.Write((byte)entry.bonusCount);
		// ReliableOrdered delivery makes clients receive steps in the order they were sent.
		_world.Broadcast(MessageType.SpawnEnemy, message, _world.Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
	}

	/// <summary>
	/// Clears position and delay, so after a reset the first step waits for the 5-second gate
	/// again.
	/// </summary>
	internal void Reset()
	{
		cycle = 0;
		stepIndex = 0;
		waveIndex = 0;
		_spawnDelay = 0f;
	}

	internal void Noop()
	{
	}

	/// <summary>
	/// Every element whose name matches the wave tag is handed to CreateChargenLevelWave, which
	/// consumes it up to its end tag.
	/// </summary>
	private void ReadChargen(XmlTextReader docReader)
	{
		while (docReader.Read())
		{
			if (docReader.NodeType == XmlNodeType.Element && docReader.Name == ResourceStrings.ResolveString(474038379))
			{
				CreateChargenLevelWave(docReader);
			}
		}
	}

	private void CreateChargenLevelWave(XmlTextReader docReader)
	{
		// The batch is added first, because the child readers below write into waves[waves.Count -
		// 1].
		waves.Add(new RenderBatch());

		do
		{
			docReader.Read();

			if (docReader.NodeType == XmlNodeType.Element)
			{
				if (docReader.Name == ResourceStrings.ResolveString(474038398))
					CreateChargenWave(docReader);
				else if (docReader.Name == ResourceStrings.ResolveString(474038284))
					waves[waves.Count - 1].Version = (uint)docReader.ReadElementContentAsInt();
				else
					docReader.Skip();
			}
		} while (docReader.NodeType != XmlNodeType.EndElement || docReader.Name != ResourceStrings.ResolveString(474038379));
	}

	/// <summary>
	/// Builds one step. Some tags set a pair of fields at once, and others set a single field, so
	/// the order matters. For example, a pair tag with 3 followed by the frameIndex-only tag with 5
	/// leaves frameIndex 5 and frameCount 3. Unmatched elements are read through rather than
	/// skipped.
	/// </summary>
	private void CreateChargenWave(XmlTextReader docReader)
	{
		CounterSet waveData = new CounterSet();

		do
		{
			docReader.Read();

			if (docReader.NodeType == XmlNodeType.Element)
			{
				if (docReader.Name == ResourceStrings.ResolveString(474038289))
					waveData.progress = docReader.ReadElementContentAsFloat();

				else if (docReader.Name == ResourceStrings.ResolveString(474038308))
					waveData.frameIndex = waveData.frameCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474038326))
					waveData.loopCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039234))
					waveData.retryCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039256))
					waveData.scoreValue = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039285))
					waveData.levelIndex = waveData.livesLeft = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039172))
					waveData.comboCount = waveData.timerTicks = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039177))
					waveData.spawnCount = waveData.delayTicks = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039198))
					waveData.shotCount = waveData.hitCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039210))
					waveData.missCount = waveData.bonusCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039109))
					waveData.frameIndex = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039122))
					waveData.frameCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039151))
					waveData.levelIndex = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039161))
					waveData.livesLeft = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039051))
					waveData.comboCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039067))
					waveData.timerTicks = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039083))
					waveData.spawnCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039099))
					waveData.delayTicks = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474038987))
					waveData.shotCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039010))
					waveData.hitCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474039033))
					waveData.missCount = docReader.ReadElementContentAsInt();

				else if (docReader.Name == ResourceStrings.ResolveString(474038935))
					waveData.bonusCount = docReader.ReadElementContentAsInt();
			}

		} while (docReader.NodeType != XmlNodeType.EndElement || docReader.Name != ResourceStrings.ResolveString(474038398));

		// The finished step is appended to the wave opened most recently by
		// CreateChargenLevelWave.
		waves[waves.Count - 1].Entries.Add(waveData);
	}

	/// <summary>
	/// Grows by 0.2 per cycle, so cycle 2 gives 1.4.
	/// </summary>
	internal float GetSpawnMultiplier()
	{
		float strength = 1.0f;
		return strength + cycle * 0.2f;
	}
}
