// cylalor:shaders/cloudvolumetricdrx.fsh - placeholder for the mod's cloud shader used with drtagx
#version 330 core
out vec4 outColor;
void main() { outColor = vec4(1.0); }
