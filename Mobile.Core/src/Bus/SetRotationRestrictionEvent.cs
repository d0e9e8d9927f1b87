/*
 * A bus message whose content is a RotationRestrictionOrientation. That content is a mutable pair
 * of a lock flag and an OrientationEventType mask, filled in through its setters after the
 * parameterless constructor.
 */
namespace Mobile.Core.Bus
{
    public class SetRotationRestrictionEvent : GenericTinyMessage<RotationRestrictionOrientation>
    {
		public SetRotationRestrictionEvent(object sender, RotationRestrictionOrientation rotationRestrictionOrientation)
			: base(sender, rotationRestrictionOrientation)
		{ }
	}

    public class RotationRestrictionOrientation
    {
        public bool IsLoocked { get; set; }

        public OrientationEventType OrientationMask { get; set; }

        public RotationRestrictionOrientation() { }
    }
}
