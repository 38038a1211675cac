/*
 * Pairs a district id with the progress bar that shows that district's progress; the constructor
 * fixes both, and afterwards they can only be read.
 */
using UnityEngine;

internal class DistrictProgress
{
    private string _districtId;
    private ProgressBar _progress;
    private PanZoom _stc;

    public DistrictProgress(string districtId, ProgressBar progress)
    {
        _districtId = districtId;
        _progress = progress;
    }

    public string DistrictId
    {
        get { return _districtId; }
    }

    public ProgressBar Progress
    {
        get { return _progress; }
    }
}
