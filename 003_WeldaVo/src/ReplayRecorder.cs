/*
 * Loads clips, each a list of frames, from Stages.xml at construction, then steps through them on
 * repeated Tick calls. Tick adds elapsed time to delta and, past five seconds, calls SendFrame,
 * which stores the clip, frame and round, zeroes delta, updates Label and broadcasts the frame to
 * every connection. After a clip's last frame, Tick sends the clip id through the match, waits
 * five more unblocked seconds and starts the next clip, or the next round. Entities of certain
 * kinds in the leaderboard hold back progress.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lidgren.Network;

/// <summary>
/// Runs the stages read from Stages.xml and sends each step to the clients.
/// </summary>
internal sealed class ReplayRecorder
{

	/// <summary>
	/// Every Tick and SendFrame index Clips with this, so at least one clip must have been read.
	/// </summary>
	internal byte ClipIndex;
	private GameServer gameServer;
	/// <summary>
	/// Index of the next frame to send. Once it reaches the clip's frame count, Tick switches to
	/// end-of-clip handling.
	/// </summary>
	internal byte FrameIndex;
	internal byte Round;
	internal List<Clip> Clips;
	private float delta;
	private float StartingTime;
	/// <summary>
	/// Makes SendSeed run once per clip end. It is cleared when the next clip starts.
	/// </summary>
	private bool clipFinished;
	/// <summary>
	/// Unblocked seconds counted after a clip's frames ran out.
	/// </summary>
	private float __WaitTimeAfterFinalStage;
	internal string Label;

	internal ReplayRecorder(GameServer gameServer)
	{
		this.gameServer = gameServer;
		Clips = new List<Clip>();
		using (XmlTextReader reader = new XmlTextReader(AppState.GetActiveFolder() + @"Stages.xml"))
		{
			// With no resolver, the reader loads no external DTDs or entities referenced by the
			// file.
			reader.XmlResolver = null;
			if (!reader.EOF)
				ReadStagesXML(reader);
		}

		Label = String.Format(DenyMessages.GetStageNumberFormat(), (1));
	}

	private static Random random
		= new Random();

	/// <summary>
	/// Checks the timer for the next stage.
	/// </summary>
	/// <param name="totalSeconds"></param>
	internal void Tick(float totalSeconds)
	{
		// On the first call StartingTime is still 0, so the whole totalSeconds value counts as
		// elapsed.
		float frameTime = totalSeconds - StartingTime; 
		StartingTime= totalSeconds;
		delta += frameTime; bool blocking = false;
		foreach (Entity entity in gameServer.Match.leaderboard.Values)
		{
			// One entity of any listed kind is enough to block, and the loop stops at the first
			// match.
			if (entity.Kind == (EffectSource)13 || entity.Kind == (EffectSource)14 || entity.Kind == (EffectSource)15 || entity.Kind == (EffectSource)16 || entity.Kind == (EffectSource)19 || entity.Kind == (EffectSource)17 || entity.Kind == (EffectSource)18 || entity.Kind == (EffectSource)24 || entity.Kind == (EffectSource)25)
			{
				blocking= true; break;
			}
		}

		// Both branches need delta above five seconds, so at least five seconds pass after each
		// SendFrame.
		if (FrameIndex >= Clips[(int)ClipIndex].Frames.Count && delta > 5f)
		{
			// While blocked, the end-of-clip wait is frozen rather than reset.
			if (!blocking)
			{
				if (!clipFinished)
				{
					gameServer.Match.SendSeed(Clips[(int)ClipIndex].ClipId);
					clipFinished = true;
				}
				// Example: with 0.5 s ticks and no blocking, the sum reaches 5.5 on the eleventh
				// tick, counting the one that sends the seed, and the next clip starts.
				__WaitTimeAfterFinalStage += frameTime;
				if (__WaitTimeAfterFinalStage > 5f)
				{
					// After the last clip, the round goes up by one and play resumes at clip index
					// 4, so Clips needs more than four entries.
					if (ClipIndex + 1 >= Clips.Count)
						SendFrame((byte)4, (byte)0, (byte)(Round + 1));
					else
						SendFrame((byte)(ClipIndex + 1), (byte)0, Round);
					// SendFrame already sent frame 0 of the new clip, so the index moves on to 1.
					FrameIndex++;
					__WaitTimeAfterFinalStage = 0f;
					clipFinished = false;
					return;
				}
			}
		}
		else if (delta > 5f)
		{
			// Duration only matters while blocked. Unblocked, a frame goes out just past five
			// seconds; blocked, it waits until delta reaches Duration, e.g. 30 seconds for a
			// Duration of 30.
			if (!blocking || delta >= Clips[(int)ClipIndex].Frames[(int)FrameIndex].Duration)
			{
				SendFrame(ClipIndex, FrameIndex, Round);
				FrameIndex++;
			}
		}
	}

	/// <summary>
	/// The frame at stageProgression is read into the message, so the clip must have a frame there.
	/// Label shows ClipIndex + 1 + 6 × Round, so clip 2 in round 1 reads as stage 9.
	/// </summary>
	internal void SendFrame(byte gameStage, byte stageProgression, byte gameLevel)
	{
		ClipIndex = gameStage;
		FrameIndex = stageProgression;
		Round = gameLevel;
		delta = 0f;
		Label = String.Format(DenyMessages.GetStageNumberFormat(), (ClipIndex + 1 + 6 * Round));
	

		NetOutgoingMessage netOutgoingMessage = gameServer.Server.CreateMessage();
		// Wire order is a leading 48, then clip, frame, the clip's frame count, round and fifteen
		// frame fields. Each field is cast to a byte, so 300 is sent as 44.
		netOutgoingMessage.Write((byte)48);
		netOutgoingMessage.Write(ClipIndex);
		netOutgoingMessage.Write(FrameIndex);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames.Count);
		netOutgoingMessage.Write(Round);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].StartX);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].EndX);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].StartRoll);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].EndRoll);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].StartYaw);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].EndYaw);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].Pose);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].Roll);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].Yaw);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].StartPitch);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].EndPitch);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].StartZ);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].EndZ);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].StartOffset);
		netOutgoingMessage.Write((byte)Clips[(int)ClipIndex].Frames[(int)FrameIndex].EndOffset);
		gameServer.SendToConnections((MessageType)48, netOutgoingMessage, gameServer.Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);

	}


	/// <summary>
	/// Clears only round, indices and delta; StartingTime, the clip-end flag, the wait time and
	/// Label keep their values.
	/// </summary>
	internal void Reset()
	{
		Round = 0;
		ClipIndex = FrameIndex = 0;
		delta = 0f;
	}

	internal void Finish()
	{
	}

	/// <summary>
	/// Parses the Stages.XML file.
	/// </summary>
	/// <param name="xmlReader"></param>
	private void ReadStagesXML(XmlTextReader xmlReader)
	{
		// Each Stages element anywhere in the file starts a new clip.
		while (xmlReader.Read())
		{
			if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Stages")
				ReadStageXML(xmlReader);
		}
	}

	/// <summary>
	/// Parses a single stage.
	/// </summary>
	/// <param name="xmlReader"></param>
	private void ReadStageXML(XmlTextReader xmlReader)
	{
		Clips.Add(new Clip());
		do
		{
			xmlReader.Read();
			if (xmlReader.NodeType == XmlNodeType.Element)
			{
				// Each Bonuses child becomes one frame, in file order. Level sets the clip id, and
				// other elements are skipped with their contents.
				if (xmlReader.Name == "Bonuses")
					ReadBonusXML(xmlReader);
				else if (xmlReader.Name == "Level")
					Clips[Clips.Count - 1].ClipId = (uint)xmlReader.ReadElementContentAsInt();
				else
					xmlReader.Skip();
			}
		}
		while (xmlReader.NodeType != XmlNodeType.EndElement || xmlReader.Name != "Stages");
	}

	/// <summary>
	/// Parses a single step of a stage.
	/// </summary>
	/// <param name="xmlReader"></param>
	private void ReadBonusXML(XmlTextReader xmlReader)
	{
		// Elements that set two fields write both, and a later element naming one of them replaces
		// it, so order decides. For example, NormalEnemies 4 then EliteEnemies 2 gives StartPitch
		// 2 and EndPitch 4. Fields with no element stay 0.
		Frame frame = new Frame();
		do
		{
			xmlReader.Read();
			if (xmlReader.NodeType == XmlNodeType.Element)
			{
				if (xmlReader.Name == "Timeout")
					frame.Duration = xmlReader.ReadElementContentAsFloat();
				else if (xmlReader.Name == "NormalEnemies")
					frame.StartPitch = frame.EndPitch = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalHealers")
					frame.Yaw = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalTanks")
					frame.Roll = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalDoctors")
					frame.Pose = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalHitmen")
					frame.StartYaw = frame.EndYaw = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalKedamanoms")
					frame.StartRoll = frame.EndRoll = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalRockets")
					frame.StartX = frame.EndX = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalNukeNinjas")
					frame.StartZ = frame.EndZ = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalKamikazes")
					frame.StartOffset = frame.EndOffset = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteEnemies")
					frame.StartPitch = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteHealers")
					frame.EndPitch = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteTanks")
					frame.StartYaw = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteDoctors")
					frame.EndYaw = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteHitmen")
					frame.StartRoll = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteKamikazes")
					frame.EndRoll = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteKedamanoms")
					frame.StartX = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteRockets")
					frame.EndX = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteNukeNinjas")
					frame.StartZ = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "NormalBosses")
					frame.EndZ = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "EliteBosses")
					frame.StartOffset = xmlReader.ReadElementContentAsInt();
				else if (xmlReader.Name == "MiniBosses")
					frame.EndOffset = xmlReader.ReadElementContentAsInt();
			}
		}
		while (xmlReader.NodeType != XmlNodeType.EndElement || xmlReader.Name != "Bonuses");
		Clips[Clips.Count - 1].Frames.Add(frame);
	}

	internal float GetRoundMultiplier()
	{
		// Grows by 0.2 per round: round 0 gives 1, and round 3 gives 1.6.
		return 1f + Round * 0.2f;
	}
}
