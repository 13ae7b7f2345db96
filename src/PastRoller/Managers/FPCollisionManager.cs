/*
 * Records collision points keyed by X and answers height queries along X. AddCollisionCoord keeps
 * the highest Y seen for each exact X and keeps a sorted list of the keys. GetCollisionPoint walks
 * that list to the first key at or beyond the query and interpolates Y linearly from the previous
 * point. Clear, also run by Unload, empties both collections.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace PastRoller.Managers
{
	public class FPCollisionManager : IManagerService
	{
		private SceneInterface sceneInterface;

		public Dictionary<float, Vector3> collisionPoints;
		private List<float> orderedCollisionPoints;

		public FPCollisionManager(SceneInterface sceneInterface)
		{
			this.sceneInterface = sceneInterface;

			collisionPoints = new Dictionary<float, Vector3>();
			orderedCollisionPoints = new List<float>();

            ManagerProcessOrder = 10; 

		}

		public void Unload()
		{
			Clear();
		}

		public void ApplyPreferences(ISystemPreferences preferences)
		{

		}

		public void Clear()
		{
			collisionPoints.Clear();
			orderedCollisionPoints.Clear();
		}

		public IManagerServiceProvider OwnerSceneInterface
		{
			get { return sceneInterface; }
		}

		public Type ManagerType
		{
			get { return typeof(FPCollisionManager); }
		}

		public int ManagerProcessOrder
		{
			get; set;
		}

		public void AddCollisionCoord(Vector3 position)
		{
			// Keys compare by exact float equality, so only an identical X counts as the same
			// point; the list is re-sorted after each new key.
			if (collisionPoints.ContainsKey(position.X))
			{
				if (collisionPoints[position.X].Y < position.Y)
					collisionPoints[position.X] = position;
			}
			else
			{
				collisionPoints.Add(position.X, position);
				orderedCollisionPoints.Add(position.X);
				orderedCollisionPoints.Sort();
			}
		}

		public Vector3 GetCollisionPoint(float x)
		{

			var nbCollisionPoints = orderedCollisionPoints.Count;

			for (var i = 0; i < nbCollisionPoints; i++)
			{
				var currentPoint = orderedCollisionPoints[i];
				// Example: points at X 0 (Y 2) and X 10 (Y 6) with x 2.5 give a fraction of 0.25
				// and a Y of 3; Z is taken from the upper point.
				if (currentPoint >= x)
				{
                    // We want to be precise so we lerp between both points
					if (i > 0)
					{
					    var distanceBetweenPoints = currentPoint - collisionPoints[orderedCollisionPoints[i - 1]].X;
					    var distanceBetweenPointAndCurrentPosition = (x - collisionPoints[orderedCollisionPoints[i - 1]].X);
					    var fraction = distanceBetweenPointAndCurrentPosition/distanceBetweenPoints;

                        // calculate y
                        var lerpedY = MathHelper.Lerp(collisionPoints[orderedCollisionPoints[i - 1]].Y,
                            collisionPoints[orderedCollisionPoints[i]].Y, fraction);

					    return new Vector3(x,
					        lerpedY
					        , collisionPoints[orderedCollisionPoints[i]].Z);
					}
				    return collisionPoints[currentPoint];
				}
			}

			// A query at or before the first X returns the first point as stored; beyond the last
			// X, or with no points, the result is Vector3.Zero.
			return Vector3.Zero;
		}
	}
}
