/*
 * Pairs a 3D vector with an optional start point. Constructors differ in whether they copy their
 * arguments or keep the caller's objects, and both properties hand out and take the stored objects
 * without copying.
 */
using Geometry;

namespace MathUtil.GeometryReference
    {
    public class ReferenceVector
        {
        /// <summary>
        /// Null unless given by a constructor or the setter; the copy constructor copies the
        /// source's value, or keeps it null.
        /// </summary>
        private DoublePoint3D startPoint;
        private DoubleVector3D vec;

        /// <summary>
        /// Leaves both the vector and the start point null.
        /// </summary>
        public ReferenceVector() { }

        public ReferenceVector(DoubleVector3D t) { vec = new DoubleVector3D(t); }

        public ReferenceVector(ReferenceVector refVec)
            {
            // A new vector keeps later changes to the source out of the copy; a null vector stays
            // null.
            vec = refVec.vec == null ? null : new DoubleVector3D(refVec.vec);
            startPoint = refVec.startPoint == null ? null : new DoublePoint3D(refVec.startPoint);
            }

        public ReferenceVector(DoubleVector3D t, DoublePoint3D startPoint)
            {
            // Keeps the caller's objects, so their later changes show here, unlike the copying
            // single-vector constructor.
            vec = t;
            this.startPoint = startPoint;
            }
        
        public ReferenceVector(float x, float y, float z) { vec = new DoubleVector3D(x, y, z); }

        public ReferenceVector(double x, double y, double z, DoublePoint3D startPoint)
            {
            vec = new DoubleVector3D(x, y, z);
            this.startPoint = startPoint;
            }

        public ReferenceVector(float x, float y, float z, DoublePoint3D startPoint)
            {
            vec = new DoubleVector3D(x, y, z);
            this.startPoint = startPoint;
            }

        public DoublePoint3D StartPoint { get { return this.startPoint; } set { this.startPoint = value; } }
        public DoubleVector3D Vector { get { return this.vec; } set { this.vec = value; } }
        }
    }
