/*
 * Looks up a single postcode waypoint by numeric id through one PostcodeMapper created with the
 * service; the class is internal to its assembly.
 */
using PRITEDEX.Freedom.DataAccess.Mappers;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    class PostcodeService
    {
        private readonly PostcodeMapper _mapper;

        public PostcodeService()
        {
            _mapper = new PostcodeMapper();
        }

        public Waypoint GetPostcode(int postcodeId)
        {
            return _mapper.GetPostcode(postcodeId);
        }
    }
}
