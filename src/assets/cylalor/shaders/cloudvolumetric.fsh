// cylalor:shaders/cloudvolumetric.fsh - placeholder for the mod's cloud shader
#version 330 core
out vec4 outColor;
void main() { outColor = vec4(1.0); }
