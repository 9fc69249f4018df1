/*
 * Enumerates a Poly3d's segments as Line3d, indices 0 to EdgeCount - 1, starting before the first;
 * each Current read asks for Segment(index).
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALVEREX.Telnora
{
    class PolyLine3dEnumerator : IEnumerator<Line3d>
    {
        private int index;
        private Poly3d poly;

        internal PolyLine3dEnumerator(Poly3d source) => (index, poly) = (-1, source);

        public Line3d Current => poly.Segment(index);

        public void Dispose() { }

        object IEnumerator.Current => poly.Segment(index);

        public bool MoveNext()
        {
            index++;

            if (index >= poly.EdgeCount)
                return false;

            return true;
        }

        public void Reset() => index = -1;
    }
}
