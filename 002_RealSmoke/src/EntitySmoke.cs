using System;
using RealSmoke.Config;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;
using Vintagestory.API.Datastructures;
using Vintagestory.API.MathTools;
using Vintagestory.API.Server;

namespace RealSmoke
{
	/// <summary>
	/// Server-side smoke cloud. The gas simulation runs in throttled server ticks, and the client
	/// only draws particles from the synced attributes.
	/// </summary>
	public class EntitySmoke : EntityGasBase
	{
		/// <summary>
		/// Spacing in seconds of the main server logic: dissipation, climate, interaction and
		/// spreading. Base physics runs more often, every BASE_TICK_WAIT.
		/// </summary>
		private static float TICK_WAIT = 0.5f;
		private static float BASE_TICK_WAIT = 0.1f;
		private const int MAX_TEMP = 300;
		private const int VHIGH_TEMP = 220;
		private const int SINK_THRESHOLD = 70;
		private const int DISSIPATION_THRESHOLD = 2;

		private float sinceLastTick;
		private float sinceLastServerBaseTick;
		private float sinceLastClientBaseTick;
		private float sinceLastParticles;
		private float sinceLastDissipation;
		private float sinceLastSpread;

		private ICoreServerAPI _sapi;
		private ICoreClientAPI _capi;

		private static float particleFrequency = 1.2f;

		public override float Density { get; } = 1.3f;
		public override float SpecificHeat { get; } = 1.5f;
		public override float DragCoefficient { get; } = 0.8f;

		/// <summary>
		/// Kept in WatchedAttributes so the flag reaches the client. Once it is set, OnGameTick
		/// does nothing on either side.
		/// </summary>
		public bool Despawning
		{
			get
			{
				return WatchedAttributes.GetBool("despawning", false);
			}
			protected set
			{
				WatchedAttributes.SetBool("despawning", value);
			}
		}

		public float Lifetime
		{
			get
			{
				return WatchedAttributes.GetFloat("lifetime", 0);
			}
			protected set
			{
				// Lifetime never drops below 1, so spawned or split clouds start with a nonzero
				// size growth in the particle maths.
				WatchedAttributes.SetFloat("lifetime", Math.Max(1f, value));
			}
		}

		public EntitySmoke()
		{
			// With particleFrequency at 1.2, the first particles appear after about 0.3 s rather
			// than a full cycle.
			sinceLastParticles = 0.9f;
			Code = new AssetLocation("realsmoke:smoke");
		}

		public override void Initialize(EntityProperties properties, ICoreAPI api, long InChunkIndex3d)
		{
			Properties = properties;
			base.Initialize(properties, api, InChunkIndex3d);

			// Thin, flat
			CollisionBox = new Cuboidf(-0.005f, 0, -0.005f, 0.005f, 0.01f, 0.005f);

			// Active within a 1x1x1 cube area around the block it is in, centered horizontally
			SelectionBox = new Cuboidf(-0.5f, 0, -0.5f, 0.5f, 1f, 0.5f);

			// On the server, keep a counter of the number of existing smoke entities
			_sapi = api as ICoreServerAPI;
			// Only the server counts entities. OnEntityDespawn decrements only when _sapi is set,
			// so the two stay paired.
			if (api is ICoreServerAPI)
			{
				SmokeUtils.SmokeEntityCount++;
				SimulationRange = RealSmokeConfig.Instance.MaxSmokeDistanceToPlayer;
			}
			_capi = api as ICoreClientAPI;
		}

		public override void OnGameTick(float deltaTime)
		{
			if (Despawning)
			{
				return;
			}

			if (Api.Side == EnumAppSide.Server)
			{
				if(!RealSmokeConfig.Instance.Enabled)
				{
					Despawn();
					return;
				}

				sinceLastServerBaseTick += deltaTime;

				// The base physics gets the accumulated time rather than the frame delta, so it
				// advances the same total time at a lower rate.
				if (sinceLastServerBaseTick > BASE_TICK_WAIT)
				{
					base.OnGameTick(sinceLastServerBaseTick);
					sinceLastServerBaseTick = 0f;
				}

				sinceLastTick += deltaTime;
				if (sinceLastTick < TICK_WAIT)
				{
					return;
				}

				// The accumulated step is added to every timer, and kept for the heat exchange,
				// before resetting. Lifetime therefore grows by about 0.5 per logic tick, which
				// the client uses as a heartbeat.
				sinceLastDissipation += sinceLastTick;
				sinceLastSpread += sinceLastTick;
				Lifetime += sinceLastTick;
				float elapsed = sinceLastTick;
				sinceLastTick = 0f;

				// True only when the cloud was despawned for being too thin, so nothing after this
				// may touch it.
				if (Dissipate())
				{
					return;
				}

				ClimateCondition climate = World.BlockAccessor.GetClimateAt(ServerPos.AsBlockPos, EnumGetClimateMode.NowValues);
				if (climate != null)
				{
					EnvironmentTemperature = climate.Temperature;
				}
				ApplyEnvironmentalHeatOrCold(elapsed);

				AffectOtherSmoke();
				// While paired with a neighbour, the split timer restarts, so a cloud cannot split
				// until it has been left alone for 3 s.
				if (LastAffectedSmokeEntity != null)
				{
					// Allow decent time without interaction to split
					sinceLastSpread = 0f;
					return;
				}

				Spread();
			}
			else if (Api.Side == EnumAppSide.Client)
			{
				if (!RealSmokeConfig.Instance.Enabled || _clientDespawned)
				{
					return;
				}

				sinceLastClientBaseTick += deltaTime;

				if (sinceLastClientBaseTick > BASE_TICK_WAIT)
				{
					base.OnGameTick(sinceLastClientBaseTick);
					sinceLastClientBaseTick = 0f;
				}

				sinceLastParticles += deltaTime;
				OnClientTick(deltaTime);
			}
		}

		/// <summary>
		/// Reuses the remembered partner while both are alive and loaded, so the neighbour search
		/// runs only when no pair exists.
		/// </summary>
		private bool AffectOtherSmoke()
		{
			// If the smoke entity is loaded
			if (LastAffectedSmokeEntity != null)
			{
				// Check if it is still loaded or otherwise "alive"
				if(!LastAffectedSmokeEntity.Despawning && _sapi.World.IsFullyLoadedChunk(LastAffectedSmokeEntity.ServerPos.AsBlockPos) && MergeOrRepel(LastAffectedSmokeEntity, false))
				{
					// Keeps the link two-way, so the partner also treats this pair as its current
					// interaction.
					LastAffectedSmokeEntity.LastAffectedSmokeEntity = this;
					return true;
				}
				else
				{
					// Otherwise, get rid of the reference
					// This is so that we don't get smokeless ghost smoke entities as the smoke dissipates
					LastAffectedSmokeEntity = null;
				}
			}

			// The predicate excludes this entity. Without it, the search would return the cloud
			// itself first.
			EntitySmoke entity = (EntitySmoke)SmokeUtils.GetNearbySmokeEntity(_sapi.World, ServerPos.XYZ, SmokeUtils.SMOKE_INFLUENCE_RANGE, SmokeUtils.SMOKE_INFLUENCE_RANGE, (e) => e is EntitySmoke && e != this);
			if (entity != null && !entity.Despawning && _sapi.World.IsFullyLoadedChunk(entity.ServerPos.AsBlockPos))
			{
				// Only merge if both are mergeable, otherwise repel
				MergeOrRepel(entity, AllowedToMerge() && entity.AllowedToMerge());

				LastAffectedSmokeEntity = entity;
				// Two way reference for mutual inclusion in the above tick update code
				// This means we only query this once per pair
				entity.LastAffectedSmokeEntity = this;
				return true;
			}
			return false;
		}

		private float _clientLastKnownLifetime;
		private int _noServerUpdateCount;
		private bool _clientDespawned;
		public EntitySmoke LastAffectedSmokeEntity;

		private void OnClientTick(float deltaTime)
		{
			if (sinceLastParticles > particleFrequency)
			{
				// Here we do the fun particle spawning
				SpawnSmokeParticles((World.Rand.NextDouble() - 0.5) * 0.3);

				sinceLastParticles = 0f;

				// Since client ticks faster than the server, we expect the lifetime to increase every tick
				// Otherwise the entity has probably been despawned on the server
				if (Math.Abs(Lifetime - _clientLastKnownLifetime) < 0.0001)
				{
					_noServerUpdateCount++;
					if(_noServerUpdateCount > 5)
					{
						// We have had no update from the server for smoke for 5 particle generation cycles
						_clientDespawned = true;
					}
				}
				else
				{
					_noServerUpdateCount = 0;
				}
				_clientLastKnownLifetime = Lifetime;
			}
		}

		/// <summary>
		/// Splits gas off into new clouds, only outdoors and only after 3 s without interaction.
		/// </summary>
		private void Spread()
		{
			if (sinceLastSpread < 3)
			{
				return;
			}

			if (!GetBehavior<EntityBehaviorGasPhysics>().outside)
			{
				// Not allowed to spread if indoors/in a cave
				// This helps create longer plumes, since they are likely to stay inside (in a kitchen, underground)
				return;
			}

			bool spread = false;
			// Move past about a 1/3 of gas in batches
			while (Amount > 4 && World.Rand.NextDouble() * sinceLastSpread * Amount / EntityGasBase.MaxAmount > 0.6)
			{
				// A third of what remains, so successive batches shrink. For example, 30 gives 10,
				// and then 20 gives 6.
				int amount = Amount / 3;

				EntitySmoke smoke = new EntitySmoke();
				smoke.ServerPos = new EntityPos().SetFrom(ServerPos);
				RemoveGas(smoke.TransferGas(ref amount, Temperature));
				// The child inherits the age, so its particles keep the parent's size instead of
				// restarting small.
				smoke.Lifetime = Lifetime;
				World.SpawnEntity(smoke);

				Repel(smoke);

				smoke.WatchedAttributes.MarkAllDirty();
				spread = true;
			}

			if (spread)
			{
				sinceLastSpread = 0f;
			}
		}

		/// <summary>
		/// Removes gas probabilistically. Returns true only when the cloud despawned, at or below
		/// DISSIPATION_THRESHOLD.
		/// </summary>
		private bool Dissipate()
		{
			if (Amount <= DISSIPATION_THRESHOLD)
			{
				Despawn();
				return true;
			}

			// At or above 80% of MaxSmokeEntities, all chance gates are skipped and gas is removed
			// every logic tick.
			if(SmokeUtils.SmokeEntityCount < 0.8 * RealSmokeConfig.Instance.MaxSmokeEntities)
			{
				// Below 80% of the max number of smoke entities, dissipation is left to chance
				// The time since last dissipation check is only reset when gas is actually removed, so the chance grows the longer nothing happens
				// This way the time since last dissipation works no matter the changes in framerate

				// Unless directly exposed to rainfall, skip dissipating 70% of the time
				if (World.BlockAccessor.GetDistanceToRainFall(ServerPos.AsBlockPos, 2, 1) > 0 && World.Rand.NextDouble() < 0.7)
				{
					return false;
				}

				// If it has interacted recently, skip dissipating 70% of the time
				if (LastAffectedSmokeEntity != null && World.Rand.NextDouble() < 0.7)
				{
					return false;
				}

				if(World.Rand.NextDouble() * sinceLastDissipation * RealSmokeConfig.Instance.DissipationRate < 0.3)
				{
					return false;
				}
			}

			sinceLastDissipation = 0f;

			// e^(x) - 1, growing with the share of the max number of smoke entities in use
			int dissipationAmount = (int)Math.Ceiling(Math.Exp((float)SmokeUtils.SmokeEntityCount / RealSmokeConfig.Instance.MaxSmokeEntities) - 1);
			RemoveGas(1 + dissipationAmount);
			return false;
		}

		/// <summary>
		/// Merging requires a small cloud (under 32), indoors, that has not split for 3 s.
		/// Otherwise the pair repels.
		/// </summary>
		public bool AllowedToMerge()
		{
			// Keep small amounts of smoke as small smoke
			return Amount < 32 && sinceLastSpread > 3 && !GetBehavior<EntityBehaviorGasPhysics>().outside;
		}

		public override void OnEntityLoaded()
		{
			base.OnEntityLoaded();
		}

		public void Despawn()
		{
			Despawning = true;
			_sapi.World.DespawnEntity(this, new EntityDespawnData());
		}

		/// <summary>
		/// Flags the entity as despawning and updates some statistics
		/// </summary>
		/// <param name="despawn"></param>
		public override void OnEntityDespawn(EntityDespawnData despawn)
		{
			Despawning = true;

			// Client despawn calls this too, but at that point it is not on the server, so this underflows; no need to decrement the counter...
			if(_sapi != null)
			{
				// Clamped so a counter reset by SmokeUtils.Init cannot go negative.
				SmokeUtils.SmokeEntityCount = Math.Max(0, SmokeUtils.SmokeEntityCount - 1);
			}
			base.OnEntityDespawn(despawn);
		}

		/// <summary>
		/// Particles
		/// </summary>
		/// <param name="variance"></param>
		private void SpawnSmokeParticles(double variance)
		{
			// A NaN motion would propagate into every particle velocity, so no particles are drawn
			// that cycle.
			if (double.IsNaN(SidedPos.Motion.X) || double.IsNaN(SidedPos.Motion.Y) || double.IsNaN(SidedPos.Motion.Z))
			{
				return;
			}

			Vec3d motion = SidedPos.Motion;

			float temp = Temperature;
			float envTemp = EnvironmentTemperature;
			int amount = Amount;
			float lifeTime = Lifetime;

			// Temperature jittered by up to ±15% (variance is within ±0.15), then clamped to
			// 0..MAX_TEMP.
			int brightness = GameMath.Clamp((int)(temp * (1 + variance)), 0, MAX_TEMP);

			float buoyancy = EntityGasBase.Buoyancy(temp, envTemp, Density);

			// Example: at temp 99 with amount = MaxAmount/6, the first term is 1, so the size is
			// clamped to 1 and then gives 0.45.
			float SizeModifier = GameMath.Clamp(100f / (1 + temp) * (6f * amount / EntityGasBase.MaxAmount) + lifeTime * 0.05f, 0, 1f) * 0.45f;
			float SizeEvolveModifier = GameMath.Clamp(lifeTime * 0.2f, 0, 4f);

			// Hot spots are more embery, but most smoke is the same colour
			NatFloat emberRedness = NatFloat.createUniform(27f * brightness / MAX_TEMP, 12);
			NatFloat emberQuantity = NatFloat.createUniform((float)(-0.2 + (0.002 * (brightness - VHIGH_TEMP))), 0.18f);
			Vec3d windSpeed = GetBehavior<EntityBehaviorGasPhysics>().lastWindSpeed;

			if (!GetBehavior<EntityBehaviorGasPhysics>().outside)
			{
				// In enclosed/non-weathered areas like inside, the wind is far less noticeable
				SizeEvolveModifier = Math.Min(0.6f, SizeEvolveModifier);
			}

			// Linear from 80 at SINK_THRESHOLD to 180 at MAX_TEMP. For example, brightness 185
			// gives 130.
			int smokeBrightness = GameMath.Clamp(80 + (brightness - SINK_THRESHOLD) * (180 - 80) / (MAX_TEMP - SINK_THRESHOLD), 80, 180);
			// Example: brightness 220 with amount 5 gives 40, the floor. Cooler and larger clouds
			// rise toward 130.
			int smokeAlpha = (int)GameMath.Clamp(0.5 * (VHIGH_TEMP - brightness) + (8 * amount), 40, 130);

			// Make the particles loop no faster than 3 times as quick with relative smoke size
			float smokeRatio = (float)Math.Pow((float)amount / EntityGasBase.MaxAmount, 1f / 1.5f);

			// How smoke looks
			var embers = Particles.CreateEmberParticles(motion, buoyancy, emberRedness, emberQuantity);
			var particleComponents = Particles.CreateSmokeParticles(motion, SizeModifier, SizeEvolveModifier, smokeBrightness, smokeAlpha, windSpeed, buoyancy, embers);

			// Tested a bit; works the best apparently
			int smokingTimeScaler = (int)(0.6 + 3 * smokeRatio);

			// The pilot particle is what wraps around all the smoke and ember particles and gives it an invisible but moving entity to drag from
			var pilotParticle = Particles.CreatePilotParticles(motion, particleComponents, smokingTimeScaler);

			pilotParticle.basePos.Set(SidedPos.X, SidedPos.Y, SidedPos.Z);
			_capi.World.SpawnParticles(pilotParticle);
		}
	}
}
