/*
 * Converts form, template, role and employee data between the service DTOs, the Veltenex manager
 * entities and the shared Mobile.Core common types. Most overloads delegate to one AutoMapper
 * configuration that declares each type pair, renames the date fields, parses branch ids and
 * carries the status fields. The template-list and employee overloads build their results by hand.
 * Status is an enum on the manager entities and an int on the common form data, so the form-data
 * overloads set it explicitly after mapping.
 */
using AutoMapper;
using Mobile.Core.Forms.Common;
using Veltenex.Mobile.Core.Entities.Forms;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.Managers.Form.Entities.Lookups;
using Veltenex.Mobile.Core.Managers.Form.Entities.Templates;

namespace Veltenex.Mobile.Core.Managers.Form;

public static class FormManagerConverter
{
    /// <summary>
    /// Because this is an expression-bodied property, every access builds a new MapperConfiguration
    /// and mapper, so each Convert call, and each element mapped inside a Select, creates its own.
    /// </summary>
    private static IMapper Mapper => new MapperConfiguration(cfg =>
    {
        // Template creation dates are named CreatedDate on the manager side and CreationDate on
        // the common side, so both directions map them explicitly.
        cfg.CreateMap<FormManagerTemplate, CommonFormManagerTemplate>()
            .ForMember(dest => dest.CreationDate, opt => opt.MapFrom(src => src.CreatedDate));
        cfg.CreateMap<CommonFormManagerTemplate, FormManagerTemplate>()
            .ForMember(dest => dest.CreatedDate, opt => opt.MapFrom(src => src.CreationDate));

        // Nested form types share names across the two namespaces, so both sides are fully
        // qualified and mapped in both directions.
        cfg.CreateMap<Veltenex.Mobile.Core.Entities.Forms.OptionList, global::Mobile.Core.Forms.Common.OptionList>();
        cfg.CreateMap<global::Mobile.Core.Forms.Common.OptionList, Veltenex.Mobile.Core.Entities.Forms.OptionList>();
        
        cfg.CreateMap<Veltenex.Mobile.Core.Entities.Forms.Permission, global::Mobile.Core.Forms.Common.Permission>();
        cfg.CreateMap<global::Mobile.Core.Forms.Common.Permission, Veltenex.Mobile.Core.Entities.Forms.Permission>();
        
        cfg.CreateMap<Veltenex.Mobile.Core.Entities.Forms.MappedData, global::Mobile.Core.Forms.Common.MappedData>();
        cfg.CreateMap<global::Mobile.Core.Forms.Common.MappedData, Veltenex.Mobile.Core.Entities.Forms.MappedData>();
        
        cfg.CreateMap<Veltenex.Mobile.Core.Entities.Forms.PDFObject, global::Mobile.Core.Forms.Common.PDFObject>();
        cfg.CreateMap<global::Mobile.Core.Forms.Common.PDFObject, Veltenex.Mobile.Core.Entities.Forms.PDFObject>();

        cfg.CreateMap<Veltenex.Mobile.Core.Entities.Forms.PDF, global::Mobile.Core.Forms.Common.PDF>();
        cfg.CreateMap<global::Mobile.Core.Forms.Common.PDF, Veltenex.Mobile.Core.Entities.Forms.PDF>();
        
        cfg.CreateMap<FormManagerTemplateDetail, CommonFormManagerFormData>();
        cfg.CreateMap<CommonFormManagerFormData, FormManagerFormData>();
        cfg.CreateMap<FormManagerFormData, CommonFormManagerFormData>();
        
        cfg.CreateMap<FormsManagerLookupResult, CommonFormRole>();
        cfg.CreateMap<FormsManagerEmployeeResult, CommonFormEmployee>();

        // Branches arrive as strings on the DTO and are turned into Guids by BranchesConverter.
        cfg.CreateMap<FormManagerTemplateDTO, FormManagerTemplate>()
            .ForMember(dest => dest.Branches, opt => opt.MapFrom(new BranchesConverter()));
        cfg.CreateMap<FormManagerTemplateDetailDTO, FormManagerTemplateDetail>();
        // The DTO names its status FormStatus, while the entity names it Status.
        cfg.CreateMap<FormManagerFormDataDto, FormManagerFormData>()
            .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.FormStatus));
    }).CreateMapper();
    
    public static FormManagerFormData Convert(FormManagerFormDataDto dto)
    {
        return Mapper.Map<FormManagerFormData>(dto);
    }
    
    public static FormManagerTemplate Convert(FormManagerTemplateDTO template)
    {
        return Mapper.Map<FormManagerTemplate>(template);
    }
    
    public static FormManagerTemplateDetail Convert(FormManagerTemplateDetailDTO templateDetail)
    {
        return Mapper.Map<FormManagerTemplateDetail>(templateDetail);
    }
    
    public static List<CommonFormManagerTemplate> Convert(List<FormManagerTemplate> templates)
    {
        // Built by hand rather than mapped: the Guid id becomes its string form, and IsLegacy is
        // always false for these templates.
        return templates.Select(t => new CommonFormManagerTemplate
        {
            TemplateId = t.TemplateId.ToString(),
            TemplateFormName = t.TemplateFormName,
            CreationDate = t.CreatedDate,
            ModifiedDate = t.ModifiedDate,
            IsAvailableOffline = t.IsAvailableOffline,
            IsBookmarked = t.IsBookmarked,
            IsLegacy = false,
            Category = t.Category,
            IsRegulatory = t.IsRegulatory
        }).ToList();
    }
    
    public static FormManagerTemplate Convert(CommonFormManagerTemplate template)
    {
        return Mapper.Map<FormManagerTemplate>(template);
    }
    
    public static CommonFormManagerFormData Convert(FormManagerTemplateDetail template)
    {
        return Mapper.Map<CommonFormManagerFormData>(template);
    }

    public static CommonFormManagerFormData Convert(FormManagerFormData formData)
    {
        var commonFormManagerFormData = Mapper.Map<CommonFormManagerFormData>(formData);
        // Status is set after mapping as the enum's integer value.
        commonFormManagerFormData.Status = (int)formData.Status;
        return commonFormManagerFormData;
    }
    
    public static FormManagerFormData Convert(CommonFormManagerFormData template)
    {
        var key = Mapper.Map<FormManagerFormData>(template);
        // An integer that is not a defined FormStatus becomes Draft here instead of failing.
        key.Status = FormUtilities.ConvertIntToEnumStatus(template.Status);
        return key;
    }
    
    /// <summary>
    /// Flattens employees into one entry per role: an employee with role ids [a, b] yields two
    /// entries that share email, name and id, each pairing RoleIds[i] with RoleList[i]. RoleList
    /// needs an entry at each index of RoleIds, and an employee with no role ids yields no entries.
    /// </summary>
    public static List<CommonFormEmployee> Convert(IEnumerable<FormsManagerEmployeeResult> employees)
    {
        var result = new List<CommonFormEmployee>();
        foreach (var employee in employees)
        {
            foreach (var (roleId, i) in employee.RoleIds.WithIndex())
            {
                result.Add(new CommonFormEmployee
                {
                    Email = employee.Email,
                    Name = employee.Name,
                    Role = employee.RoleList[i],
                    RoleId = employee.RoleIds[i],
                    EmployeeId = employee.Id
                });   
            }
        }
        return result;
    }
    
    public static List<CommonFormRole> Convert(IEnumerable<IdNameResult> roles)
    {
        // Each role is mapped on its own, with the source and destination types given explicitly.
        return roles.Select(r => Mapper.Map<IdNameResult, CommonFormRole>(r)).ToList();
    }
    
    /// <summary>
    /// Value resolver for template branches: each branch string that parses as a Guid is kept in
    /// order and any other string is skipped, so ["abc", a valid Guid] gives a one-item list.
    /// </summary>
    private class BranchesConverter : IValueResolver<FormManagerTemplateDTO, FormManagerTemplate, List<Guid>>
    {
        public List<Guid> Resolve(FormManagerTemplateDTO source, FormManagerTemplate destination, List<Guid> destMember,
            ResolutionContext context)
        {
            var result = new List<Guid>();

            foreach (var branch in source.Branches)
            {
                if(Guid.TryParse(branch, out Guid guid))
                {
                    result.Add(guid);
                }
            }

            return result;
        }
    }
}
