/*
 * Describes a test volume as a small serializable value: a sphere, cone, sphere section, round
 * beam or rectangular beam around a position and direction. The factories set the type plus the
 * fields that shape uses, and ContainsPoint dispatches to one geometric test per type. Position
 * and direction lack SerializeField, so Unity does not save them and callers set them at runtime.
 * The serialized m_radius serves as sphere radius, cone and section range, and beam length, while
 * m_horizontalAngle doubles as the cone angle.
 */
using System;
using Engine;
using UnityEngine;

namespace GameDesign {
	
	[Serializable]
	public struct GDShape 
	{
		private Vector3 m_position;
		private Vector3 m_direction;

		[SerializeField]
		private GDShapeType m_type;
		
		[SerializeField]
		private float m_radius;
		[SerializeField]
		private float m_verticalAngle;
		[SerializeField]
		private float m_horizontalAngle;
		[SerializeField]
		private float m_width;
		[SerializeField]
		private float m_height;
		[SerializeField]
		private float m_tipClipping;

		// properties
		public Vector3 Position { get { return m_position; } set { m_position = value; } }
		/// <summary>
		/// Normalizing on set keeps the direction unit length, which the tests rely on when they
		/// read dot products as cosines or as distances along the axis; a zero vector stays zero.
		/// </summary>
		public Vector3 Direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public GDShapeType Type { get { return m_type; } set { m_type = value; } }
		public float Radius { get { return m_radius; } set { m_radius = value; } }
		/// <summary>
		/// Length and Radius share m_radius, as Angle and HorizontalAngle share m_horizontalAngle,
		/// so setting either alias overwrites the other.
		/// </summary>
		public float Length { get { return m_radius; } set { m_radius = value; } }
		public float VerticalAngle { get { return m_verticalAngle; } set { m_verticalAngle = value; } }
		public float HorizontalAngle { get { return m_horizontalAngle; } set { m_horizontalAngle = value; } }
		public float Angle { get { return m_horizontalAngle; } set { m_horizontalAngle = value; } }
		public float Width { get { return m_width; } set { m_width = value; } }
		public float Height { get { return m_height; } set { m_height = value; } }
		public float TipClipping { get { return m_tipClipping; } set { m_tipClipping = value; } }
		
		// object creation
		//=================
		public static GDShape CreateSphere( Vector3 position, float radius )
		{
			return new GDShape() { Type = GDShapeType.Sphere, Position = position, Radius = radius };
		}
		
		public static GDShape CreateCone( Vector3 position, Vector3 direction, float range, float angle, float tipClipping )
		{
			// Initialiser assignments go through the property setters, so the direction is
			// normalized here; the angle is the full apex angle, which TestCone halves.
			return new GDShape() { Type = GDShapeType.Cone, Position = position, Direction = direction, Radius = range, Angle = angle, TipClipping = tipClipping };
		}

		public static GDShape CreateSphereSection( Vector3 position, Vector3 direction, float range, float horizontalAngle, float verticalAngle, float tipClipping )
		{
			return new GDShape() { Type = GDShapeType.SphereSection, Position = position, Direction = direction, Radius = range, HorizontalAngle = horizontalAngle, VerticalAngle = verticalAngle, TipClipping = tipClipping };
		}
		
		public static GDShape CreateBeam( Vector3 position, Vector3 direction, float length, float width )
		{
			return new GDShape() { Type = GDShapeType.Beam, Position = position, Direction = direction, Length = length, Width = width };
		}
		
		public static GDShape CreateSquareBeam( Vector3 position, Vector3 direction, float length, float width, float height )
		{
			return new GDShape() { Type = GDShapeType.SquareBeam, Position = position, Direction = direction, Length = length, Width = width, Height = height };
		}

		public bool BroadlyContainsPoint( Vector3 point )
		{
			// Compares the squared distance with radius² × 1.44, a sphere of 1.2 × radius that
			// ignores type, direction and angles; for radius 10, points up to 12 away pass.
			return ( (point - m_position).sqrMagnitude <= m_radius * m_radius * 1.44 );
		}
		
		// methods
		//=========
		public bool ContainsPoint( Vector3 point )
		{
			switch( m_type )
			{
				case GDShapeType.Sphere:
				{
					return TestSphere( point );
				}
				case GDShapeType.Cone:
				{
					return TestCone( point );
				}
				case GDShapeType.SphereSection:
				{
					return TestSphereSection( point );
				}
				case GDShapeType.Beam:
				{
					return TestBeam( point );
				}
				case GDShapeType.SquareBeam:
				{
					return TestSquareBeam( point );
				}
			}
			
			// Any type not listed above is treated as containing nothing.
			return false;
		}

		public void Draw()
		{
			switch( m_type )
			{
				case GDShapeType.Sphere:
				{
					DrawSphere();
					break;
				}
				case GDShapeType.Cone:
				{
					break;
				}
				case GDShapeType.SphereSection:
				{
					DrawSphereSection();
					break;
				}
				case GDShapeType.Beam:
				{
					DrawBeam();
					break;
				}
				case GDShapeType.SquareBeam:
				{
					DrawSquareBeam();
					break;
				}
			}
		}

		private bool TestSphere( Vector3 point )
		{
			// Squared distances avoid a square root; points exactly on the surface count as
			// inside.
			return ( (point - m_position).sqrMagnitude <= m_radius * m_radius );
		}
		
		private bool TestCone( Vector3 point )
		{
			Vector3 origin = m_position;
			float radius = m_radius;

			// Clipping applies only for a positive clip and an angle below 180. Points behind the
			// plane through the position are rejected, then the apex moves back by tipClipping and
			// the range grows by the same amount. For clip 1, angle 90 and range 10, the apex sits
			// one unit behind the position and the test radius is 11.
			if ( m_tipClipping > 0f && m_horizontalAngle < 180f )
			{
				if ( Vector3.Dot( m_direction, point - m_position ) < 0f ) 
				{
					return false;
				}

				origin -= m_tipClipping * m_direction;
				radius += m_tipClipping;
			}

			if( (point - origin).sqrMagnitude <= radius * radius )
			{
				// If the point is the origin, Normalize gives a zero vector, so the dot is 0 and
				// the point passes only when the half angle is at least 90 degrees.
				Vector3 dir = Vector3.Normalize( point - origin );
				// The point is inside when its angle to the axis is at most half the cone angle;
				// for a 60 degree cone the dot must be at least cos 30 ≈ 0.866.
				return ( Vector3.Dot( dir, m_direction ) >=  Mathf.Cos( m_horizontalAngle * 0.5f * Mathf.Deg2Rad ) );
			}
			
			return false;
		}
		
		private bool TestSphereSection( Vector3 point )
		{			
			Vector3 origin = m_position;
			float radius = m_radius;

			if ( m_tipClipping > 0f && m_horizontalAngle < 180f )
			{
				if ( Vector3.Dot( m_direction, point - m_position ) < 0f ) 
				{
					return false;
				}

				origin -= m_tipClipping * m_direction;
				radius += m_tipClipping;
			}

			if( (point - origin).sqrMagnitude <= radius * radius )
			{
				Vector3 u = point - origin;
				// d1 is horizontal and perpendicular to the direction, and d2 is the direction's
				// local up. For a straight up or down direction both normalize to zero, and the
				// checks below reduce to a plain cone test on u.
				Vector3 d1 = Vector3.Normalize( Vector3.Cross( Vector3.up, m_direction ) );
				Vector3 d2 = Vector3.Normalize( Vector3.Cross( m_direction, d1 ) );

				// Removing the d2 part leaves u's horizontal projection, which is checked against
				// half the horizontal angle; p2 removes the d1 part for the vertical check, and
				// both must pass.
				Vector3 p1 = Vector3.Normalize( u - d2 * Vector3.Dot( d2, u ) );
				if( Vector3.Dot( p1, m_direction ) >= Mathf.Cos( m_horizontalAngle * 0.5f * Mathf.Deg2Rad ) )
				{
					Vector3 p2 = Vector3.Normalize( u - d1 * Vector3.Dot( d1, u ) );
					return ( Vector3.Dot( p2, m_direction ) >= Mathf.Cos( m_verticalAngle * 0.5f * Mathf.Deg2Rad ) );
				}
				
				return false;
			}
			
			return false;
		}

		private bool TestBeam( Vector3 point )
		{
			// Distance of the point along the axis; it must lie between the start position and the
			// length stored in m_radius, giving flat ends.
			float dot = Vector3.Dot( point - m_position, m_direction );
			if ( ( dot >= 0f ) && ( dot <= m_radius ) )
			{
				Vector3 p = point - m_position;
				// Squared distance from the axis is tested against (width/2)², so a width of 2
				// gives a cylinder of radius 1.
				return ( ( p - m_direction * Vector3.Dot( m_direction, p ) ).sqrMagnitude <= m_width * m_width * 0.25f );
			}
			
			return false;
		}

		private bool TestSquareBeam( Vector3 point )
		{
			float dot = Vector3.Dot( point - m_position, m_direction );
			if ( ( dot >= 0f ) && ( dot <= m_radius ) ) // check if it's in the length of the square
			{
				Vector3 p = point - m_position;

				Vector3 d1 = Vector3.Normalize( Vector3.Cross( Vector3.up, m_direction ) );
				Vector3 d2 = Vector3.Normalize( Vector3.Cross( m_direction, d1 ) );

				float proj1 = Vector3.Dot( p, d2 );
				float proj2 = Vector3.Dot( p, d1 );

				// Height is measured along d2 and width along d1, so width 4 and height 2 accept
				// offsets up to 2 sideways and 1 vertically. With a vertical direction both axes
				// are zero, and any point within the length passes.
				return ( Mathf.Abs( proj1 ) <= m_height * 0.5f && Mathf.Abs( proj2 ) <= m_width * 0.5f );
			}

			return false;
		}

		//debug functions
		private void DrawSphere()
		{
		}
		
		/// <summary>
		/// Calls to DrawCone are compiled only when ENABLE_DEBUG_DRAW is defined.
		/// </summary>
		[System.Diagnostics.Conditional("ENABLE_DEBUG_DRAW")]
		private void DrawCone()
		{			
			Vector3 origin = m_position;
			float radius = m_radius;
			float ogRadius = 0f;
			float cosHalAng = Mathf.Cos (m_horizontalAngle * 0.5f * Mathf.Deg2Rad);
			float sinHalAng = Mathf.Sin (m_horizontalAngle * 0.5f * Mathf.Deg2Rad);			
			if (m_tipClipping > 0f && m_horizontalAngle < 180f)
			{
				origin -= m_tipClipping * m_direction;
				// Slant distance from the moved-back apex to the clipped rim, tipClipping /
				// cos(half angle); a clip of 1 with a 120 degree cone gives 2.
				ogRadius = m_tipClipping / cosHalAng;
				radius += m_tipClipping;
			}

			Vector3 centre = origin + m_direction * radius;

			Vector3[] lines = new Vector3[4];
			
			// Rotates local forward by plus or minus half the angle about the local x or y axis,
			// then into the direction's frame, giving edge directions.
			lines[0] = (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (m_horizontalAngle / 2f, 0f, 0f)) * Vector3.forward);
			lines[1] = (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (-m_horizontalAngle / 2f, 0f, 0f)) * Vector3.forward);
			lines[2] = (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (0f, m_horizontalAngle / 2f, 0f)) * Vector3.forward);
			lines[3] = (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (0f, -m_horizontalAngle / 2f, 0f)) * Vector3.forward);
		}
		
		private void DrawSphereSection()
		{
			Quaternion rotation = Quaternion.LookRotation (m_direction);
			Vector3 up = rotation * Vector3.up;
			Vector3 right = rotation * Vector3.right;
			Vector3 origin = m_position;
			float radius = m_radius;
			float ogRadius = 0f;
			float vRandius = 0f;
			float hRadius = 0f;

			float sinHaf = Mathf.Sin (m_horizontalAngle * 0.5f * Mathf.Deg2Rad);
			float cosHalf = Mathf.Cos (m_horizontalAngle * 0.5f * Mathf.Deg2Rad);
			float sinHalfVer = Mathf.Sin (m_verticalAngle * 0.5f * Mathf.Deg2Rad);
			float cosHalfVer = Mathf.Cos (m_verticalAngle * 0.5f * Mathf.Deg2Rad);

			if (m_tipClipping > 0f && m_horizontalAngle < 180f)
			{
				origin -= m_tipClipping * m_direction;
				radius += m_tipClipping;
				// A corner lies off both half angles, so the clip is divided by both cosines;
				// vRandius and hRadius each divide by one.
				ogRadius = m_tipClipping / (cosHalf * cosHalfVer);
				vRandius = m_tipClipping / cosHalf;
				hRadius = m_tipClipping / cosHalfVer;
			}

			Vector3 centre = origin + m_direction * radius;
			
			Vector3[] lines = new Vector3[4];
			
			lines[0] =  (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (m_verticalAngle / 2f, 0f, 0f)) * Vector3.forward);
			lines[1] =  (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (-m_verticalAngle / 2f, 0f, 0f)) * Vector3.forward);
			lines[2] = (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (0f, m_horizontalAngle / 2f, 0f)) * Vector3.forward);
			lines[3] = (Quaternion.LookRotation (m_direction) * Quaternion.Euler (new Vector3 (0f, -m_horizontalAngle / 2f, 0f)) * Vector3.forward);
			
			for (int i=0;i<lines.Length;i++)
			{
				float temp = i < 2 ? hRadius : vRandius;
			}
			
			Vector3 vX = new Vector3 (Mathf.Cos(m_horizontalAngle * 0.5f * Mathf.Deg2Rad), 0f, -Mathf.Sin(m_horizontalAngle * 0.5f * Mathf.Deg2Rad));
			Vector3 vY = new Vector3 (Mathf.Cos(m_horizontalAngle * 0.5f * Mathf.Deg2Rad), 0f, Mathf.Sin(m_horizontalAngle * 0.5f * Mathf.Deg2Rad));
			
			Vector3 wX = new Vector3 (0f, Mathf.Cos(m_verticalAngle * 0.5f * Mathf.Deg2Rad), -Mathf.Sin(m_verticalAngle * 0.5f * Mathf.Deg2Rad));
			Vector3 wY = new Vector3 (0f, Mathf.Cos(m_verticalAngle * 0.5f * Mathf.Deg2Rad), Mathf.Sin(m_verticalAngle * 0.5f * Mathf.Deg2Rad));


			// vX and vY are normals of the horizontal-limit planes and wX and wY of the
			// vertical-limit planes, so each cross product runs along a corner edge in local
			// space.
			lines[0] = Vector3.Normalize (Vector3.Cross ( vX, wX));
			lines[1] = Vector3.Normalize (Vector3.Cross ( vX, wY));
			lines[2] = Vector3.Normalize (Vector3.Cross ( vY, wY));
			lines[3] = Vector3.Normalize (Vector3.Cross ( vY, wX));
			
			Vector3 middleV = new Vector3(0f, Mathf.Sin(m_verticalAngle * 0.5f * Mathf.Deg2Rad), Mathf.Cos(m_verticalAngle * 0.5f * Mathf.Deg2Rad))	;
			Vector3 middleH = new Vector3(Mathf.Sin(m_horizontalAngle * 0.5f * Mathf.Deg2Rad), 0f, Mathf.Cos(m_horizontalAngle * 0.5f * Mathf.Deg2Rad));
			
			float vAngle = 360f / Mathf.PI * Mathf.Acos(Vector3.Dot(middleV, lines[0]));
			float hAngle = 360f / Mathf.PI * Mathf.Acos(Vector3.Dot(middleH, lines[0]));
			
			for (int i=0;i<lines.Length;i++)
			{
				// Maps local coordinates onto the rotation's right, up and forward axes, then
				// places the point ogRadius from the origin.
				Vector3 coord = lines [i].x * right + lines [i].y * up + lines[i].z * m_direction;
				
				lines[i] =  origin + coord * ogRadius;
			}
		}
		
		private void DrawBeam()
		{
	
		}
		
		private void DrawSquareBeam()
		{
	
		}
	}
}
