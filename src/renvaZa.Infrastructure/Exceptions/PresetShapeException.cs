/*
 * Provides two exceptions for shapes whose preset state is inconsistent: one for a shape whose
 * preset ID is null, and one for a non-preset shape that carries a preset ID. Both treat a shape
 * ID of 0 like no ID and build their messages on demand.
 */
using System;

namespace renvaZa.Infrastructure
{
    public class PresetShapeException : Exception
    {
        private readonly int? _shapeId;

        public PresetShapeException(int? shapeId = null)
        {
            // Normalising 0 to null makes a zero ID drop out of the message the same way a missing
            // one does.
            _shapeId = shapeId == 0 ? null : shapeId;
        }

        public int? ShapeId => _shapeId;

        public override string Message
        {
            get
            {
                // With shape ID 7 the message becomes "Shape's Preset ID is null for Shape ID
                // (7)."; with null or 0 it is "Shape's Preset ID is null."
                var strShapeId = !_shapeId.HasValue ? string.Empty : $" for Shape ID ({_shapeId})";

                return "Shape's Preset ID is null" + strShapeId + ".";
            }
        }
    }

    public class NotPresetShapeException : Exception
    {
        private readonly int? _shapeId;
        private readonly int _presetId;

        public NotPresetShapeException(int? shapeId, int presetId)
        {
            // As above, 0 is stored as null, so the message omits the shape ID.
            _shapeId = shapeId == 0 ? null : shapeId;
            _presetId = presetId;
        }

        public int? ShapeId => _shapeId;
        public int PresetId => _presetId;

        public override string Message
        {
            get
            {
                var strShapeId = !_shapeId.HasValue ? string.Empty : $" ID ({_shapeId})";

                // For example, shape ID 4 and preset ID 3 give "Shape ID (4) is not a preset, but
                // it has a preset ID (3)."
                return $"Shape{strShapeId} is not a preset, but it has a preset ID ({_presetId}).";
            }
        }
    }
}
