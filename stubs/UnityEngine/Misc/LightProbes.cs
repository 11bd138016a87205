// Stand-in for Unity's light probe types: the probe data asset and the component holding probe positions; nothing is lit.
namespace UnityEngine
{
    public sealed class LightProbes : Object
    {
        [field: SerializeField] public Vector3[] positions { get; set; } = new Vector3[0];
        public int count { get { return positions.Length; } }
    }

    public sealed class LightProbeGroup : Behaviour
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        public Vector3[] probePositions
        {
            get { return (Vector3[])m_Positions.Clone(); }
            set { m_Positions = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }
    }
}
